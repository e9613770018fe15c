/*
 * Creates a disposable company file instance from file id, username, password and nullable id.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface ICompanyFilesManager
    {
        IApiCompanyFile CreateCompanyFileInstance(Guid companyFileId, string username, string password, Guid? myDotUserId);
    }
}
