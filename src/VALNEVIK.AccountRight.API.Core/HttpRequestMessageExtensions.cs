/*
 * Reads and stores per-request values for the API pipeline. These are the requested API version,
 * route data and the company file id in it, the company file and user details kept in request
 * properties, and credentials from the query string or the Session cookie. Getters for request
 * properties return null when nothing was set, and route helpers return null when no route
 * matches. GetAuthenticationMethod chooses query or basic authentication from the same query and
 * cookie values the credential getters read.
 */
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Security;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Routing;

namespace VALNEVIK.AccountRight.API.Core
{
    public static class HttpRequestMessageExtensions
    {
        const string CompanyFileIdRouteKey = "companyFileId";
        const string SessionCookie = "Session";
        const string AuthorizationTokenCookie = "Authorization-Token";
        const string UsernameCookie = "Username";
        const string CompanyFilePropertyKey = "CompanyFile";
        const string UsernameQueryString = "username";
        const string PasswordQueryString = "password";
        const string MyDotUserId = "MyDotUserId";
        const string MyDotUserName = "MyDotUserName";

        /// <summary>
        /// The pattern is not anchored, so the first "v" followed by digits anywhere in the value
        /// is taken.
        /// </summary>
        private static readonly Regex VersionMatch = new Regex(@"v(?<version>\d+)");

        /// <summary>
        /// The version header takes precedence over the api-version query value, and with neither
        /// present the version defaults to 1. A value such as "v2" yields 2, while "2" or "latest"
        /// does not match, and if no other value matches the result is null rather than 1.
        /// </summary>
        public static int? GetApiVersion(this HttpRequestMessage request)
        {
            var requestHeaders = request.Headers;
            IEnumerable<string> values;
            int? apiVersion = null;

            if (!requestHeaders.TryGetValues("x-myobapi-version", out values))
            {
                var queryVersion = request.RequestUri.ParseQueryString()["api-version"];
                if (queryVersion == null)
                {
                    return 1;
                }

                values = new List<string> { queryVersion };
            }

            // Several header values are tried in order, and the first one that parses is used.
            foreach (var value in values)
            {
                var versionMatch = VersionMatch.Match(value);

                int requestApiVersion;

                if (versionMatch.Success && int.TryParse(versionMatch.Groups["version"].Value, out requestApiVersion))
                {
                    apiVersion = requestApiVersion;
                    break;
                }
            }

            return apiVersion;
        }

        public static IHttpRouteData GetRoutes(this HttpRequestMessage request)
        {
            // Route data already attached to the request is preferred; otherwise the request is
            // matched against the configured routes, and null results when there is no
            // configuration.
            var routeData = request.GetRouteData();
            if (routeData != null)
            {
                return routeData;
            }

            var configuration = request.GetConfiguration();
            return configuration != null
                ? configuration.Routes.GetRouteData(request)
                : null;
        }

        public static IApiCompanyFile GetCompanyFile(this HttpRequestMessage request)
        {
            if (!request.Properties.ContainsKey(CompanyFilePropertyKey))
            {
                return null;
            }
            // The cast throws if something other than an IApiCompanyFile is stored under the key.
            return (IApiCompanyFile)request.Properties[CompanyFilePropertyKey];
        }

        public static void SetCompanyFile(this HttpRequestMessage request, IApiCompanyFile companyFile)
        {
            request.Properties[CompanyFilePropertyKey] = companyFile;
            // Registering for dispose ties the company file's lifetime to the request, so it is
            // disposed along with the request.
            request.RegisterForDispose(companyFile);
        }

        public static Guid? GetMyDotUserId(this HttpRequestMessage request)
        {
            if (!request.Properties.ContainsKey(MyDotUserId))
            {
                return null;
            }
            return (Guid?)request.Properties[MyDotUserId];
        }

        public static void SetMyDotUserId(this HttpRequestMessage request, Guid? myDotUserId)
        {
            request.Properties[MyDotUserId] = myDotUserId;
        }

        public static string GetMyDotUserName(this HttpRequestMessage request)
        {
            if (!request.Properties.ContainsKey(MyDotUserName))
            {
                return null;
            }
            return (string)request.Properties[MyDotUserName];
        }

        public static void SetMyDotUserName(this HttpRequestMessage request, string myDotUserName)
        {
            request.Properties[MyDotUserName] = myDotUserName;
        }        

        /// <summary>
        /// Returns null both when the route has no id and when the id is not a Guid;
        /// CompanyFileIdValueIsValidIfExists separates those two cases.
        /// </summary>
        public static Guid? GetCompanyFileIdFromRoute(this HttpRequestMessage request)
        {
            var rawValue = GetRawCompanyIdValue(request);

            if (rawValue == null)
            {
                return null;
            }

            Guid guidValue;
            return Guid.TryParse(rawValue, out guidValue) ? (Guid?)guidValue : null;
        }

        public static bool CompanyFileIdValueIsValidIfExists(this HttpRequestMessage request)
        {
            var rawValue = GetRawCompanyIdValue(request);

            // A missing id counts as valid, so only a present but unparseable value, such as
            // "abc", returns false.
            if (rawValue == null)
            {
                return true;
            }

            Guid guidValue;
            return Guid.TryParse(rawValue, out guidValue);
        }

        public static string GetRawCompanyIdValue(this HttpRequestMessage request)
        {
            var route = GetRoutes(request);

            if (route == null)
            {
                return null;
            }

            if (!route.Values.ContainsKey(CompanyFileIdRouteKey))
            {
                return null;
            }

            var routeData = route.Values[CompanyFileIdRouteKey];

            // Null is returned for no route, no companyFileId key or a null value, so callers see
            // all three the same way.
            if (routeData == null)
            {
                return null;
            }

            return routeData.ToString();
        }

        public static bool ContainsCompanyFileIdInTheRoute(this HttpRequestMessage request)
        {
            // True only when the route holds a parseable Guid; a malformed id returns false here
            // just as a missing one does.
            return GetCompanyFileIdFromRoute(request).HasValue;
        }

        /// <summary>
        /// Returns the UsernameCookie value associated with the session cookie in the cookie header
        /// and stored on the request message. If one was not found then it returns null.
        /// </summary>
        /// <returns>The cookie value</returns>
        public static string GetUsernameCookie(this HttpRequestMessage request)
        {
            return request.Headers.GetCookieSubValue(SessionCookie, UsernameCookie);
        }

        /// <summary>
        /// Returns the AuthorizationTokenCookie value associated with the session cookie in the cookie header
        /// and stored on the request message. If one was not found then it returns null.
        /// </summary>
        /// <returns>The cookie value</returns>
        public static string GetAuthorizationTokenCookie(this HttpRequestMessage request)
        {
            return request.Headers.GetCookieSubValue(SessionCookie, AuthorizationTokenCookie);
        }

        /// <summary>
        /// Returns the credentials that are stored in the query string.
        /// </summary>
        /// <returns>The query string value</returns>
        public static Credentials GetCredentialsFromQueryString(this HttpRequestMessage request)
        {
            // Either value is null when its parameter is absent from the query string.
            NameValueCollection query = request.RequestUri.ParseQueryString();
            string username = query.Get(UsernameQueryString);
            string password = query.Get(PasswordQueryString);

            return new Credentials { Username = username, Password = password };
        }

        public static AuthenticationMethod GetAuthenticationMethod(this HttpRequestMessage request)
        {
            NameValueCollection query = request.RequestUri.ParseQueryString();
            string username = query.Get(UsernameQueryString);
            // A non-empty Authorization-Token sub-value in the Session cookie, or a non-empty
            // username query parameter, selects Query; otherwise Basic is returned, so a password
            // in the query string on its own still gives Basic.
            bool isQueryTokenTrue = !string.IsNullOrEmpty(GetAuthorizationTokenCookie(request));
            bool isQueryCredentialsTrue = !string.IsNullOrEmpty(username) || isQueryTokenTrue;


            if (!isQueryCredentialsTrue)
            {
                return AuthenticationMethod.Basic;
            }

            return AuthenticationMethod.Query;
        }

        internal static TValue GetRouteDataValue<TValue>(this HttpRequestMessage _this, string key, Func<object, TValue> routeValueMap, TValue defaultReturnValue = default(TValue))
        {
            object value;
            
            // Uses GetRouteData directly rather than GetRoutes, so only route data already on the
            // request is consulted; a missing key returns defaultReturnValue and a present one
            // goes through routeValueMap.
            return !_this.GetRouteData().Values.TryGetValue(key, out value)
                        ? defaultReturnValue
                        : routeValueMap(value);
        }
    }
}
