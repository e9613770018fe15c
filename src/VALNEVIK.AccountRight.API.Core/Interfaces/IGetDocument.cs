/*
 * Returns a document's bytes from a company file, looked up by uid and uri.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IGetDocument<TCompanyFile>
    {
        byte[] GetDocument(TCompanyFile companyFile, Guid uid, Uri uri);
    }
}
