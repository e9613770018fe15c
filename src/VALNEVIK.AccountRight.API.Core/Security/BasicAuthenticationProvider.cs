using System;
using System.Linq;
using System.Net.Http;
using System.ServiceModel.Channels;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Cache;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.CompanyFileManager;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    public class BasicAuthenticationProvider : AuthenticationProviderBase, IAuthenticationProvider, ISupportsRequireAuthenticationHeader
    {
        public BasicAuthenticationProvider(ICache<CompanyFileConnectionContext> cache,
            ICompanyFileRepository cfRepository, IApiRequestLogWriter logWriter,
            IHuxleyDomainManager domainManager)
            : base(cache, cfRepository, logWriter, domainManager)
        {
        }

        public virtual bool Authenticate(HttpRequestMessage request)
        {
            //accept either the header, or the authorization header, as currently the Integration module uses Basic to pass username and password, while
            //the API clients use the $(HttpRequestMessageExtensions.CompanyFileTokenHeader) header. They also pass the company file id on the query string for Basic
            var rawCompanyFileToken = GetRawCfToken(request);
            // The company file token header takes precedence. The Authorization header is only
            // read when that header is missing or empty.
            if (string.IsNullOrEmpty(rawCompanyFileToken))
            {
                rawCompanyFileToken = GetRawAuthorizationToken(request);
            }

            if (string.IsNullOrEmpty(rawCompanyFileToken))
            {
                return false;
            }

            // The token is checked before the route, so a request without a token returns false
            // whatever its route.
            var companyFileId = HttpRequestMessageExtensions.GetCompanyFileIdFromRoute(request);
            if (!companyFileId.HasValue)
            {
                // route does not contain a company file id, so this request does not need to be authenticated.
                return false;
            }

            var credentials = ExtractCredentialsFrom(rawCompanyFileToken);
            // The context is filled before AuthenticateAndSetContext runs, so it holds the
            // supplied credentials even when authentication fails.
            request.GetApiRequestContext().CompanyFileId = companyFileId.Value;
            request.GetApiRequestContext().Username = credentials.Username;
            request.GetApiRequestContext().Password = credentials.Password;
            return AuthenticateAndSetContext(request, companyFileId.Value, credentials.Username, credentials.Password);
        }

        internal Credentials ExtractCredentialsFrom(string rawCredentials)
        {
            var credentials = rawCredentials.Trim().DecodeBase64String();
            // The limit of 2 lets the password contain colons, so "user:pa:ss" gives "user" and
            // "pa:ss". With no colon, Username and Password both get the whole decoded string.
            var pieces = credentials.Split(new[] { ':' }, 2);
            return new Credentials()
            {
                Username = pieces.First(),
                Password = pieces.Last()
            };
        }

        /// <summary>
        /// Performs validation of the Authorization header.
        /// </summary>
        /// <param name="request">The request</param>
        /// <returns>True if a Authorization header was found, otherwise false meaning the user has not attempted to authenticate.</returns>
        /// <exception cref="AuthorizationValidationException">If they have attempted to authenticate but the Authorization header is not correct.</exception>
        /// <remarks>
        /// We take a slighty different approach to the rest of the validation code here, which just returns validation errors.
        /// The main difference is:
        /// - the API consumer could be anywhere, and there are certain things they may not have configured.
        /// - for this reason these errors will contain a lot more information to make it as clear as possible how the consumer can fix their request.
        /// </remarks>
        public virtual bool Validate(HttpRequestMessage request)
        {
            //accept either the header, or the authorization header, as currently the Integration module uses Basic to pass username and password, while
            //the API clients use the $(HttpRequestMessageExtensions.CompanyFileTokenHeader) header. They also pass the company file id on the query string for Basic
            var rawCompanyFileToken = GetRawCfToken(request);
            if (string.IsNullOrEmpty(rawCompanyFileToken))
            {
                // The following is the "validation" portion of the authorization part of the code, validation errors will
                // be returned if the authentication parameters are not configured correctly.

                // Only require the Auth here if we are not expecting the cftoken.
                if (request.Headers.Authorization != null && !request.Headers.Authorization.Scheme.Equals("Basic", StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new AuthorizationValidationException(new[] { CreateValidationResult(ValidationErrorCodes.InvalidCompanyFileTokenOrAuthorizationHeaderScheme) });
                }

                rawCompanyFileToken = GetRawAuthorizationToken(request);
            }

            if (string.IsNullOrEmpty(rawCompanyFileToken))
            {
                return false;
            }

            var companyFileId = HttpRequestMessageExtensions.GetCompanyFileIdFromRoute(request);
            if (!companyFileId.HasValue)
            {
                // route does not contain a company file id, so this request does not need to be authenticated.
                return false;
            }

            var credentials = ExtractCredentialsFrom(rawCompanyFileToken);
            request.GetApiRequestContext().CompanyFileId = companyFileId.Value;
            request.GetApiRequestContext().Username = credentials.Username;
            request.GetApiRequestContext().Password = credentials.Password;

            return AuthenticateAndSetContext(request, companyFileId.Value, credentials.Username, credentials.Password);
        }

        public void AddRequireAuthenticationHeaderTo(HttpResponseMessage response)
        {
            // Challenges the client to retry with Basic credentials.
            response.Headers.Add("WWW-Authenticate", "Basic");
        }
    }

    public struct Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
