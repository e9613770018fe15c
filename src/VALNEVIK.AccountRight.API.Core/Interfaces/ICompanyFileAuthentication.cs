using System;
using System.Security.Claims;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Authenticates a user against a company file.
    /// </summary>
    public interface ICompanyFileAuthentication : IDisposable
    {
        /// <summary>
        /// Returns the principal of the user named by the connection context, or null when the credentials are refused.
        /// </summary>
        ClaimsPrincipal Authenticate(CompanyFileConnectionContext connectionContext, out Guid? loginSessionId);
    }
}
