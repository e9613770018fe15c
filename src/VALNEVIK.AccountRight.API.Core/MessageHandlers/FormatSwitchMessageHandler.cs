/*
 * Lets GET callers choose the response format with a format query parameter instead of an Accept
 * header. The value is matched against the media types of the configured formatters. On a match,
 * the request's Accept header is replaced so that content negotiation picks that formatter, and
 * other methods pass through unchanged.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    public class FormatSwitchMessageHandler : MessageHandlerBase
    {
        public FormatSwitchMessageHandler(IServiceLogWriter logWriter)
            : base(logWriter)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            if (request.Method == HttpMethod.Get)
            {
                NameValueCollection queryStringCollection = request.RequestUri.ParseQueryString();
                string[] queryKeys = queryStringCollection.AllKeys;
                if (queryKeys.Any(q => string.Compare(q, "format", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    string[] requestFormat = queryStringCollection.GetValues("format");

                    if (requestFormat != null && requestFormat.Any())
                    {
                        MediaTypeFormatterCollection formatters = request.GetConfiguration().Formatters;
                        MediaTypeHeaderValue[] mediaTypeHeaderValues = formatters.SelectMany(x => x.SupportedMediaTypes).Distinct().ToArray();
                        // The first format value is matched by substring and the first hit wins,
                        // in the order the formatters list their media types; for example,
                        // format=json matches application/json.
                        MediaTypeHeaderValue requestedMediaType = mediaTypeHeaderValues.FirstOrDefault(x => x.MediaType.Contains(requestFormat.First()));
                        if (requestedMediaType != null && !string.IsNullOrEmpty(requestedMediaType.MediaType))
                        {
                            // Clearing first makes the chosen type the only Accept entry,
                            // overriding whatever the client sent.
                            request.Headers.Accept.Clear();
                            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(requestedMediaType.MediaType));
                        }
                    }
                }
            }

            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

            // The response goes through the base class's ProcessResponse before it is returned.
            return await ProcessResponse(response);
        }
    }
}
