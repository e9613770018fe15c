using System;
using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// An open company file, created by the adapter inside the version AppDomain and disposed of after each use.
    /// </summary>
    public interface IApiCompanyFile : IDisposable
    {
        /// <summary>
        /// The roles granted to the user who opened the company file (they become the user's role claims).
        /// </summary>
        IEnumerable<string> UserRoles { get; }
    }
}
