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
    /// <summary>
    /// Authenticates a user against a company file inside the AppDomain of the file's product version: the user is
    /// who the adapter lets open the company file.
    /// </summary>
    public class CompanyFileAuthenticationProxy : DisposableMarshalByRefObject, ICompanyFileAuthentication
    {
        /// <summary>
        /// Type of the claim holding the product version of the company file (read by the claims authorisation).
        /// </summary>
        private const string ProductVersionClaimType = "productVersion";

        private const string AuthenticationType = "AccountRight";

        public CompanyFileAuthenticationProxy(Func<IApiCompanyFile> createCompanyFile, ILogWriter logWriter)
        {
            CreateCompanyFile = createCompanyFile;
        }

        private Func<IApiCompanyFile> CreateCompanyFile { get; set; }

        /// <summary>
        /// Opens the company file with the credentials of the connection context.
        /// </summary>
        /// <returns>The principal of the user, or null when the adapter refuses the credentials.</returns>
        public ClaimsPrincipal Authenticate(CompanyFileConnectionContext connectionContext, out Guid? loginSessionId)
        {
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
                    return null;
                }

                using (companyFile)
                {
                    return CreatePrincipal(connectionContext, companyFile.UserRoles);
                }
            };

            return authenticate.HandleUnexpectedException();
        }

        /// <summary>
        /// The user's name, the product version of the company file and one role claim for each of the user's roles.
        /// </summary>
        private static ClaimsPrincipal CreatePrincipal(CompanyFileConnectionContext connectionContext, IEnumerable<string> roles)
        {
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.Name, connectionContext.Username),
                new Claim(ProductVersionClaimType, connectionContext.ProductVersion)
            }, AuthenticationType);
            identity.AddClaims(roles.Select(role => new Claim(ClaimTypes.Role, role)));

            return new ClaimsPrincipal(identity);
        }
    }
}
