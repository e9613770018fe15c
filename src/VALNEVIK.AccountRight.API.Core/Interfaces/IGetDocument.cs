using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Implemented by repositories whose entities can be printed as a document.
    /// </summary>
    public interface IGetDocument<TCompanyFile>
    {
        byte[] GetDocument(TCompanyFile companyFile, Guid uid, Uri uri);
    }
}
