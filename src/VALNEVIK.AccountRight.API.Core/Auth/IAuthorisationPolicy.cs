using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace VALNEVIK.AccountRight.API.Core.Auth
{
    /// <summary>
    /// The authorisation rules: for each resource and action, the test a principal must pass.
    /// </summary>
    public interface IAuthorisationPolicy
    {
        Dictionary<ResourceAction, Func<ClaimsPrincipal, bool>> Policies { get; }
    }
}
