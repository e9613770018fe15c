using System;
using System.Web;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Extensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// Returns a <see cref="Uri"/> object where the query has been trimmed of any trailing and leading spaces.
        /// </summary>
        /// <param name="requestUri"><see cref="Uri"/> object to trim query on</param>
        /// <returns>Cleaned up <see cref="Uri"/> object</returns>
        public static Uri TrimSpacesFromParameterNames(this Uri requestUri)
        {
            // ParseQueryString is used only to get a collection whose ToString renders an encoded
            // query string; Clear discards what was parsed from the dummy input.
            var cleanNvc = HttpUtility.ParseQueryString("http://localhost");
            cleanNvc.Clear();

            var originalQueryString = HttpUtility.ParseQueryString(requestUri.Query);
            foreach (var key in originalQueryString)
            {
                cleanNvc.Add((key as string).Maybe(k => k.Trim()), originalQueryString[key as string]);
            }

            // Rebuilding from scheme, host, port and path drops any user info and fragment.
            var uriBuilder = new UriBuilder(requestUri.Scheme, requestUri.Host, requestUri.Port, requestUri.AbsolutePath)
            {
                Query = cleanNvc.ToString()
            };

            return uriBuilder.Uri;    
        }
    }
}
