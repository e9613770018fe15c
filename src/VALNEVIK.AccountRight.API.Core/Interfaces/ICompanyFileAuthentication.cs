/*
 * Turns a connection context into a ClaimsPrincipal plus a nullable login session id; disposable.
 */
using System;
using System.Security.Claims;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface ICompanyFileAuthentication : IDisposable
    {
        ClaimsPrincipal Authenticate(CompanyFileConnectionContext connectionContext, out Guid? loginSessionId);
    }
}
