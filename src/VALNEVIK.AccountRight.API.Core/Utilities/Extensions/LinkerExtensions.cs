using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Routing;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Extensions
{
    /// <summary>
    /// Builds the links returned to clients: the route's link, moved to the public address of the API.
    /// </summary>
    public static class LinkerExtensions
    {
        /// <summary>
        /// The link of the named route with the given values, rewritten by <see cref="RewriteUri"/>; null when the
        /// route cannot make the link. Null or empty values, and values the route's template does not name (such as
        /// the id of a route without {id}), are left out, so that none ends up in the query string.
        /// </summary>
        public static string RewriteUrlLink(this UrlHelper url, IApiHostingConfiguration configuration, string routeName, object routeValues, string dataCentreLocationCode)
        {
            var values = new HttpRouteValueDictionary(routeValues);
            var template = RouteTemplate(url, routeName);
            foreach (var key in values.Where(v => v.Value == null || Equals(v.Value, string.Empty)
                                                  || (template != null && template.IndexOf("{" + v.Key + "}", StringComparison.OrdinalIgnoreCase) < 0))
                         .Select(v => v.Key).ToList())
            {
                values.Remove(key);
            }

            var link = url.Link(routeName, values);
            return link == null ? null : RewriteUri(new Uri(link), configuration, dataCentreLocationCode).AbsoluteUri;
        }

        private static string RouteTemplate(UrlHelper url, string routeName)
        {
            var configuration = url.Request.GetConfiguration();
            IHttpRoute route;
            return configuration != null && routeName != null && configuration.Routes.TryGetValue(routeName, out route)
                ? route.RouteTemplate
                : null;
        }

        /// <summary>
        /// The uri with the host of the company file's data centre (else the public address server) and the
        /// public address port, when the configuration names them.
        /// </summary>
        public static Uri RewriteUri(Uri uri, IApiHostingConfiguration configuration, string dataCentreLocationCode)
        {
            if (uri == null)
            {
                return uri;
            }

            string server;
            if (string.IsNullOrEmpty(dataCentreLocationCode)
                || !configuration.DataCentreMap.TryGetValue(dataCentreLocationCode, out server))
            {
                server = configuration.PublicAddressServer;
            }

            var builder = new UriBuilder(uri);
            if (!string.IsNullOrEmpty(server))
            {
                builder.Host = server;
            }

            if (configuration.PublicAddressPort > 0)
            {
                builder.Port = configuration.PublicAddressPort;
            }

            return builder.Uri;
        }
    }
}
