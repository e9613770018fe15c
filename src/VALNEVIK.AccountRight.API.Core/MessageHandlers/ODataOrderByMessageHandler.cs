/*
 * Rewrites the $orderby query value by replacing every slash with an underscore before the request
 * reaches the rest of the pipeline; for example, Customer/Name desc becomes Customer_Name desc.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    public class ODataOrderByMessageHandler : MessageHandlerBase
    {
        public ODataOrderByMessageHandler(IServiceLogWriter logWriter)
            : base(logWriter)
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            NameValueCollection queryStringCollection = request.RequestUri.ParseQueryString();

            if (queryStringCollection["$orderby"] != null)
            {
                queryStringCollection["$orderby"] = queryStringCollection["$orderby"].Replace('/', '_');
                // The query is rebuilt from the whole parsed collection, so other parameters are
                // kept, and requests without $orderby keep their original URI.
                var uriBuilder = new UriBuilder(request.RequestUri) { Query = queryStringCollection.ToString() };
                request.RequestUri = uriBuilder.Uri;
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
