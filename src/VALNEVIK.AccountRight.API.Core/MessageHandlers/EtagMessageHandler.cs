/*
 * Replaces a downstream response with an empty 304 Not Modified when the request's validators show
 * the client copy is current. It checks If-None-Match against the response ETag first, and checks
 * If-Modified-Since against the content's Last-Modified header only when no If-None-Match value
 * was sent.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    public class EtagMessageHandler : MessageHandlerBase
    {
        public EtagMessageHandler(IServiceLogWriter logWriter)
            : base(logWriter)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // The conditional checks run after the inner handlers, so the full response is built
            // before it may be dropped.
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            if (response != null && response.Content != null)
            {
                if (request.Headers.IfNoneMatch != null)
                {
                    EntityTagHeaderValue entityTag = request.Headers.IfNoneMatch.FirstOrDefault();
                    if (entityTag != null)
                    {
                        // Only the first If-None-Match tag is compared, as an exact match on the
                        // tag text.
                        if (entityTag.Tag == response.Headers.ETag.Maybe(h => h.Tag))
                        {
                            response.Dispose();
                            return request.CreateResponse(HttpStatusCode.NotModified);
                        }
                    }
                }

                if (!request.Headers.IfNoneMatch.Any() && request.Headers.IfModifiedSince.HasValue)
                {
                    DateTimeOffset? imsdate = request.Headers.IfModifiedSince;
                    DateTimeOffset rsdate;
                    // A Last-Modified value equal to If-Modified-Since still satisfies >= and
                    // yields 304, while an unparsable Last-Modified value leaves the response as
                    // it is.
                    if (imsdate.HasValue &&
                        response.Content.Headers.Contains("Last-Modified") &&
                        DateTimeOffset.TryParse(response.Content.Headers.GetValues("Last-Modified").First(), out rsdate) &&
                        imsdate.Value >= rsdate)
                    {
                        response.Dispose();
                        return request.CreateResponse(HttpStatusCode.NotModified);
                    }
                }
            }
            return response;
        }
    }
}
