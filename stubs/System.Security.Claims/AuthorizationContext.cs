// Stand-in for the claims authorisation types of System.IdentityModel (System.Security.Claims), which can't be had here: Mono's System.IdentityModel lacks them.
using System;
using System.Collections.ObjectModel;

namespace System.Security.Claims
{
    /// <summary>
    /// Who asks (the principal) to do what (the action) to what (the resource); resource and action are each held
    /// as a single <see cref="ClaimTypes.Name"/> claim.
    /// </summary>
    public class AuthorizationContext
    {
        public AuthorizationContext(ClaimsPrincipal principal, string resource, string action)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            if (string.IsNullOrEmpty(resource))
            {
                throw new ArgumentNullException("resource");
            }

            Principal = principal;
            Resource = new Collection<Claim> { new Claim(ClaimTypes.Name, resource) };
            // A null action throws here; System.IdentityModel leaves Action empty instead.
            Action = new Collection<Claim> { new Claim(ClaimTypes.Name, action) };
        }

        public ClaimsPrincipal Principal { get; private set; }

        public Collection<Claim> Resource { get; private set; }

        public Collection<Claim> Action { get; private set; }
    }
}
