/*
 * Authenticates requests from query string credentials and a company file id in the route.
 * Validate tells whether the request has the inputs this provider needs. Authenticate copies them
 * onto the request context and then defers to the shared base logic, which uses the cache,
 * repository, log writer and domain manager.
 */
using System.Net.Http;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Cache;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    /// <summary>
    /// Authenticates with the username and password parameters of the query string (?username=...&amp;password=...).
    /// </summary>
    public class UriAuthenticationProvider : AuthenticationProviderBase, IAuthenticationProvider
    {
        public UriAuthenticationProvider(ICache<CompanyFileConnectionContext> cache,
            ICompanyFileRepository cfRepository, IApiRequestLogWriter logWriter,
            IHuxleyDomainManager domainManager)
            : base(cache, cfRepository, logWriter, domainManager)
        {
        }

        /// <summary>
        /// Only checks that the inputs are present, not that they are correct. A blank password
        /// still passes, while an empty username or a missing route id fails.
        /// </summary>
        public virtual bool Validate(HttpRequestMessage request)
        {
            var credentials = request.GetCredentialsFromQueryString();
            return !string.IsNullOrEmpty(credentials.Username) && request.ContainsCompanyFileIdInTheRoute();
        }

        public virtual bool Authenticate(HttpRequestMessage request)
        {
            var credentials = request.GetCredentialsFromQueryString();
            var companyFileId = HttpRequestMessageExtensions.GetCompanyFileIdFromRoute(request);
            // Rechecked here, so calling Authenticate without Validate still returns false when
            // the inputs are absent.
            if (string.IsNullOrEmpty(credentials.Username) || !companyFileId.HasValue)
            {
                return false;
            }

            // A missing password is treated as an empty one, so the same value is stored on the
            // context and used for the check.
            var password = credentials.Password ?? string.Empty;
            // The context is filled before the check runs, so it holds these values even when
            // authentication fails.
            request.GetApiRequestContext().CompanyFileId = companyFileId.Value;
            request.GetApiRequestContext().Username = credentials.Username;
            request.GetApiRequestContext().Password = password;
            return AuthenticateAndSetContext(request, companyFileId.Value, credentials.Username, password);
        }
    }
}
