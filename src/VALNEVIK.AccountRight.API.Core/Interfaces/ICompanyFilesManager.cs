using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Opens company files from their id and credentials (Version1 API).
    /// </summary>
    public interface ICompanyFilesManager
    {
        IApiCompanyFile CreateCompanyFileInstance(Guid companyFileId, string username, string password, Guid? myDotUserId);
    }
}
