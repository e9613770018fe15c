/*
 * Rejects non-HTTPS requests with 400 Bad Request and a plain-text explanation when the
 * configuration's HttpsOnly flag is set; otherwise requests go on to the inner handlers unchanged.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    public class HttpsOnlyMessageHandler : MessageHandlerBase
    {
        private readonly IApiConfiguration _config;

        public HttpsOnlyMessageHandler(IApiConfiguration config, IServiceLogWriter logWriter)
            : base(logWriter)
        {
            _config = config;
        }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // The scheme test ignores case, so HTTPS and https both pass, and when the flag is off
            // no request is blocked here.
            if (_config.HttpsOnly && !string.Equals(request.RequestUri.Scheme, "https", StringComparison.OrdinalIgnoreCase))
            {
                // The rejection returns without calling the inner handlers.
                return new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent("This API has been configured to only allow requests using HTTPS. To resolve this please amend your request to use the HTTPS scheme.")
                };
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
