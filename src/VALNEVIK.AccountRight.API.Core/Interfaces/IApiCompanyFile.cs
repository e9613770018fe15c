/*
 * A disposable company file that exposes its user's roles as strings.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IApiCompanyFile : IDisposable
    {
        IEnumerable<string> UserRoles { get; }
    }
}
