using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// An open company file, created by the adapter inside the version AppDomain and disposed of after each use.
    /// </summary>
    public interface IApiCompanyFile : IDisposable
    {
    }
}
