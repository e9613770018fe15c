using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    public class CrossOriginResourceSharingHandler : MessageHandlerBase
    {
        public CrossOriginResourceSharingHandler(IServiceLogWriter logWriter) : base(logWriter)
        {
        }

        /// <summary>
        /// Handle Cross Origin Resource Sharing interception for cross site Ajax pre-flight to be able to expose headers to a browser client.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
                                                           CancellationToken cancellationToken)
        {
            // Requests without Origin get no CORS headers.
            if (request.Headers.Contains("Origin"))
            {
                // Pre-flight OPTIONS requests are answered here and never reach base, so later
                // handlers do not see them.
                if (request.Method == HttpMethod.Options)
                {
                    var response = request.CreateResponse();
                    // Echoes the first Origin value back, so any origin that sends one is allowed.
                    response.Headers.Add("Access-Control-Allow-Origin",
                                         request.Headers.GetValues("Origin").First());

                    // Check to see if this is a Cross Origin Resource Sharing pre-flight request
                    // if it is specify the allowable origins, methods and headers per spec
                    if (request.Headers.Contains("Access-Control-Request-Method"))
                    {
                        response.Headers.Add("Access-Control-Allow-Methods",
                                             request.Headers.GetValues("Access-Control-Request-Method").First());
                    }

                    if (request.Headers.Contains("Access-Control-Request-Headers"))
                    {
                        response.Headers.Add("Access-Control-Allow-Headers",
                                             request.Headers.GetValues("Access-Control-Request-Headers").First());
                    }

                    // The browser may cache this pre-flight result for 300 seconds.
                    response.Headers.Add("Access-Control-Max-Age", "300");
                    return response;
                }
                else
                {
                    var response = await base.SendAsync(request, cancellationToken);

                    // Browsers hide non-simple response headers from script unless they are listed
                    // here, so this lets clients read the request id and Location.
                    response.Headers.Add("Access-Control-Expose-Headers", new[] { "x-myobapi-requestid", "Location" });
                    response.Headers.Add("Access-Control-Allow-Origin",
                                         request.Headers.GetValues("Origin").First());

                    return response;
                }
            }

            // must manually invoke the base class in order to invoke GovernorMessageHandler in the pipeline
            return
                await base.SendAsync(request, cancellationToken);
        }
    }
}
