/*
 * Looks up the first cookie header carrying a cookie called name and returns one sub-value from
 * it. An empty string means no such cookie was sent, while a missing sub-key is left to
 * CookieState's indexer.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core
{
    public static class HttpRequestHeaderExtension
    {
        public static string GetCookieSubValue(this HttpRequestHeaders header, string name, string subValueKey)
        {
            var dataCookie = header.GetCookies(name).FirstOrDefault();

            if (dataCookie != null)
            {
                var tokenCookieState = dataCookie[name];

                return tokenCookieState[subValueKey];
            }

            return string.Empty;
        }
    }

}
