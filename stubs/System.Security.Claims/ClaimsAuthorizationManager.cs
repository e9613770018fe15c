// Stand-in for the claims authorisation types of System.IdentityModel (System.Security.Claims), which can't be had here: Mono's System.IdentityModel lacks them.
namespace System.Security.Claims
{
    /// <summary>
    /// Decides whether an <see cref="AuthorizationContext"/> is allowed. This base grants everything; applications
    /// derive from it and override <see cref="CheckAccess"/>.
    /// </summary>
    public class ClaimsAuthorizationManager
    {
        public virtual bool CheckAccess(AuthorizationContext context)
        {
            return true;
        }
    }
}
