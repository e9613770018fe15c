/*
 * Adds the authorization token to a response, either as a header or inside a Session cookie whose
 * Authorization-Token and Username sub-values are the ones HttpRequestMessageExtensions reads back
 * on later requests.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;

namespace VALNEVIK.AccountRight.API.Core
{
    internal static class HttpResponseMessageExtensions
    {
        const string AuthorizationTokenHeader = "Authorization-Token";
        const string AuthorizationTokenCookie = "Authorization-Token";
        const string UsernameCookie = "Username";

        public static void AddAuthorizationTokenHeader(this HttpResponseMessage response, string token)
        {
            response.Headers.Add(AuthorizationTokenHeader, token);
        }

        public static void AddAuthorizationTokenCookie(this HttpResponseMessage response, string token, string username)
        {
            // Both values go into one cookie as sub-values, so the token and username are sent and
            // stored together.
            var cookieValues = new NameValueCollection {{AuthorizationTokenCookie, token}, {UsernameCookie, username}};

            var cookieHeaderValue = new List<CookieHeaderValue> { new CookieHeaderValue("Session", cookieValues) };

            response.Headers.AddCookies(cookieHeaderValue);
        }
    }
}
