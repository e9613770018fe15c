using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Answers licence questions about the company file of the request.
    /// </summary>
    public interface ICompanyFileLicenceProxy : IControllerProxy, IDisposable
    {
        bool IsCompanyFileReadOnly();
    }
}
