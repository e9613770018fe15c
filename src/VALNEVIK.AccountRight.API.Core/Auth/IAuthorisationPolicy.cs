/*
 * Maps each ResourceAction to a predicate that decides it for a ClaimsPrincipal.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace VALNEVIK.AccountRight.API.Core.Auth
{
    public interface IAuthorisationPolicy
    {
        Dictionary<ResourceAction, Func<ClaimsPrincipal, bool>> Policies { get; }
    }
}
