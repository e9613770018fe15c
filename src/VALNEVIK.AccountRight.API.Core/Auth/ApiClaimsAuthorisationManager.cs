/*
 * Decides claims-based access by looking up a compiled predicate for the context's first resource
 * and first action claim, then running it against the principal. Principals whose productVersion
 * claim parses below 2014.2 are let through without a policy check. The policy set is either
 * injected or fetched once from the shared AuthorisationPolicy instance.
 */
using System;
using System.Linq;
using System.Security.Claims;

namespace VALNEVIK.AccountRight.API.Core.Auth
{
	public class ApiClaimsAuthorisationManager : ClaimsAuthorizationManager
    {
        /// <summary>
        /// Double-checked locking fetches the shared policy at most once per manager when none was
        /// injected.
        /// </summary>
        internal IAuthorisationPolicy AuthorisationPolicy
        {
            get
            {
                if (authorisationPolicy == null)
                {
                    lock (authorisationPolicyLock)
                    {
                        if (authorisationPolicy == null)
                        {
                            authorisationPolicy = VALNEVIK.AccountRight.API.Core.Auth.AuthorisationPolicy.GetInstance();
                        }
                    }
                }

                return authorisationPolicy;
            }
        }

        private IAuthorisationPolicy authorisationPolicy;
        private readonly object authorisationPolicyLock = new object();

        public ApiClaimsAuthorisationManager()
        {}

        public ApiClaimsAuthorisationManager(IAuthorisationPolicy authorisationPolicy)
        {
            this.authorisationPolicy = authorisationPolicy;
        }

        public override bool CheckAccess(AuthorizationContext context)
        {
            // Allow all for old product versions
            var ver = context.Principal.Claims.FirstOrDefault(c => c.Type == "productVersion");
            decimal version;
            // "2014.1" is allowed outright; "2014.2", a missing claim or text that does not parse
            // as a decimal under the current culture falls through to the policy check.
            if (ver != null && Decimal.TryParse(ver.Value, out version) && version < 2014.2m)
            {
                // allow access to the preview
                return true;
            }

            // The dictionary indexer throws KeyNotFoundException when no policy matches; the key
            // compares resource and action without regard to case.
            return
                this.AuthorisationPolicy.Policies[new ResourceAction(context.Resource.First().Value,
                    context.Action.First().Value)].
                    Invoke(context.Principal);
        }
    }
}
