/*
 * Checks company file credentials and turns them into a claims principal. Authenticate opens the
 * company file through the injected factory, reads the user's roles and disposes of the file. It
 * builds a principal with name, product version and role claims, and returns null when opening
 * fails with an AuthenticationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Security.Claims;
using VALNEVIK.AccountRight.API.Core.Extensions;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    public class CompanyFileAuthenticationProxy : DisposableMarshalByRefObject, ICompanyFileAuthentication
    {
        private const string ProductVersionClaimType = "productVersion";

        private const string AuthenticationType = "AccountRight";

        public CompanyFileAuthenticationProxy(Func<IApiCompanyFile> createCompanyFile, ILogWriter logWriter)
        {
            CreateCompanyFile = createCompanyFile;
        }

        /// <summary>
        /// Opening the company file is what checks the credentials; each call creates a new file
        /// object.
        /// </summary>
        private Func<IApiCompanyFile> CreateCompanyFile { get; set; }

        public ClaimsPrincipal Authenticate(CompanyFileConnectionContext connectionContext, out Guid? loginSessionId)
        {
            // Always set to null here; no login session id comes out of this path.
            loginSessionId = null;

            Func<ClaimsPrincipal> authenticate = () =>
            {
                IApiCompanyFile companyFile;
                try
                {
                    companyFile = CreateCompanyFile();
                }
                catch (AuthenticationException)
                {
                    // Rejected credentials give a null principal instead of an exception; other
                    // failures go to HandleUnexpectedException.
                    return null;
                }

                using (companyFile)
                {
                    // The principal is built inside the using block because the role claims are
                    // read from companyFile while it is still open.
                    return CreatePrincipal(connectionContext, companyFile.UserRoles);
                }
            };

            return authenticate.HandleUnexpectedException();
        }

        private static ClaimsPrincipal CreatePrincipal(CompanyFileConnectionContext connectionContext, IEnumerable<string> roles)
        {
            // A non-empty authentication type makes the identity report IsAuthenticated as true.
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.Name, connectionContext.Username),
                new Claim(ProductVersionClaimType, connectionContext.ProductVersion)
            }, AuthenticationType);
            // AddClaims enumerates the lazy Select at once, one role claim per role, so the
            // company file must not be disposed before this runs.
            identity.AddClaims(roles.Select(role => new Claim(ClaimTypes.Role, role)));

            return new ClaimsPrincipal(identity);
        }
    }
}
