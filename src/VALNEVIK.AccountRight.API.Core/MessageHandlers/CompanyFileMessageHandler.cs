/*
 * Blocks POST, PUT and DELETE requests aimed at a read-only company file, returning a 400 with a
 * marker header before the request goes further. The check runs only when the route holds a
 * company file id, the request context has a connection context, and the route does not set
 * ignoreReadOnlyState to true. The read-only flag comes from a licence proxy that the injected
 * domain manager supplies and that is disposed after the check. Requests that pass go on through
 * the base handler, and their responses are handed to ProcessResponse.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    public class CompanyFileMessageHandler : MessageHandlerBase
    {
        private readonly IHuxleyDomainManager _domainManager;

        public CompanyFileMessageHandler(IServiceLogWriter logWriter, IHuxleyDomainManager domainManager)
            : base(logWriter)
        {
            _domainManager = domainManager;
        }

        private static bool CanIgnoreReadOnlyState(HttpRequestMessage request)
        {
            var data = request.GetRoutes();
            // A missing key means the read-only check applies; when the key is present, its route
            // value is cast straight to bool.
            return data.Values.ContainsKey("ignoreReadOnlyState") && (bool) data.Values["ignoreReadOnlyState"];
        }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            if (request.ContainsCompanyFileIdInTheRoute())
            {
                if (request.Method == HttpMethod.Post || request.Method == HttpMethod.Put || 
                    request.Method == HttpMethod.Delete)
                {
                    var context = request.GetApiRequestContext();

                    if (context.ConnectionContext != null && !CanIgnoreReadOnlyState(request))
                    {
                        // The using block disposes the proxy whether or not the request is
                        // rejected, and a null proxy lets the request through.
                        using (var licenceProxy = _domainManager.GetCompanyFileLicenceProxy(context))
                        {
                            if (licenceProxy != null && licenceProxy.IsCompanyFileReadOnly())
                            {
                                var errorResponseMsg = request.CreateErrorResponse(HttpStatusCode.BadRequest, "CompanyFile is readonly");
                                errorResponseMsg.Headers.Add("x-valnevik-webapiexception", "V1.0");
                                return errorResponseMsg;
                            }
                        }
                    }
                }
            }

            var response = await base.SendAsync(request, cancellationToken);
            return await ProcessResponse(response);
        }
    }
}
