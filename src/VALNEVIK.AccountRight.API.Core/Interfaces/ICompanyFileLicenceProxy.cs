/*
 * A disposable controller proxy that reports whether the company file is read-only.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface ICompanyFileLicenceProxy : IControllerProxy, IDisposable
    {
        bool IsCompanyFileReadOnly();
    }
}
