/*
 * Sets up each API request on the way in and logs it on the way out. A per-request
 * IApiRequestContext is resolved from the request's dependency scope and filled with the
 * correlation id, developer key, original URI and configuration values; it is then attached to the
 * request and logged. The request is passed down the pipeline or rejected early by the company
 * file id check. The response gets request-id and elapsed-time headers before the exit log.
 * LogOnExit reads the context back from the request, so SetApiRequestContext must run first or no
 * exit line is written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Autofac;

using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using Error = VALNEVIK.AccountRight.API.Core.Base.Error;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    /// <summary>
    /// Logs entry and exit.
    /// </summary>
    public class GateMessageHandler : MessageHandlerBase
    {
        /// <summary>
        /// SendAsync resolves the container through this delegate rather than calling
        /// GetComponentContext directly.
        /// </summary>
        private readonly Func<HttpRequestMessage, IComponentContext> _getComponentContext;

        public GateMessageHandler(IServiceLogWriter logWriter) : base(logWriter)
        {
            _getComponentContext = GetComponentContext;
        }

        private IComponentContext GetComponentContext(HttpRequestMessage request)
        {
            // Resolving IComponentContext from the request's dependency scope means the services
            // resolved in SendAsync come from that request's scope.
            return
                (IComponentContext)
                request.GetDependencyScope().GetService(typeof(IComponentContext));
        }

        /// <summary>
        /// Returns the caller address from the web-hosted HttpContext if present, otherwise from
        /// the WCF remote endpoint property, otherwise null; the result only feeds the entry log.
        /// </summary>
        private static string GetClientIp(HttpRequestMessage request)
        {
            if (request.Properties.ContainsKey("MS_HttpContext"))
            {
                return ((System.Web.HttpContextWrapper)request.Properties["MS_HttpContext"]).Request.UserHostAddress;
            }

            if (request.Properties.ContainsKey(RemoteEndpointMessageProperty.Name))
            {
                RemoteEndpointMessageProperty prop = (RemoteEndpointMessageProperty)request.Properties[RemoteEndpointMessageProperty.Name];
                return prop.Address;
            }

            return null;
        }

        /// <summary>
        /// This method runs on the way in and out
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Log entry
            IComponentContext container = _getComponentContext(request);
            IApiRequestContext apiRequestContext = container.Resolve<IApiRequestContext>();
            apiRequestContext.CorrelationId = request.GetCorrelationId();
            apiRequestContext.DeveloperKey = GetRawDeveloperKey(request);
            apiRequestContext.OriginalRequestUri = request.RequestUri;

            var apiConfiguration = container.Resolve<IApiConfiguration>();
            apiRequestContext.HomeName = apiConfiguration.HomeName;
            apiRequestContext.PublicAddressPort = apiConfiguration.PublicAddressPort;
            // With no client certificate the public data centre map and public server are used;
            // with a certificate the internal map and internal server are used instead.
            if (request.GetClientCertificate() == null)
            {
                apiRequestContext.DataCentreMap = apiConfiguration.DataCentreMap;
                apiRequestContext.PublicAddressServer = apiConfiguration.PublicAddressServer;
            }
            else
            {
                apiRequestContext.DataCentreMap = apiConfiguration.DataCentreInternalMap;
                apiRequestContext.PublicAddressServer = apiConfiguration.InternalAddressServer;
            }

            request.SetApiRequestContext(apiRequestContext);

            var apiRequestLogger = container.Resolve<IApiRequestLogWriter>();
            apiRequestLogger.ApiRequestContext = apiRequestContext;
            // The entry log is written before the stopwatch starts, so its cost is not counted in
            // the elapsed time.
            LogWriter.Do(
                t =>
                t.LogInformation(request,
                                 SplunkFormatHelper.Serialize(request, "GateEntry", GetClientIp(request))));

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // The 400 response that GetResponse can build also returns here, so it still gets both
            // headers and an exit log.
            HttpResponseMessage response = await GetResponse(request, cancellationToken);

            // Set response headers for request ID
            response.Headers.Add("x-myobapi-requestid", request.GetCorrelationId().ToString());
            // The elapsed value is read before Stop, so the ElapsedMilliseconds in the exit log
            // can be equal to or slightly larger than this header.
            response.Headers.Add("x-myobapi-elapsed", stopwatch.ElapsedMilliseconds.ToString());
            stopwatch.Stop();

            await LogOnExit(request, response, stopwatch);

            return response;
        }

        /// <summary>
        /// Reject an invalid company file identifier, otherwise pass the request on down the pipeline
        /// </summary>
        private async Task<HttpResponseMessage> GetResponse(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // When this check fails, no inner handler runs and the request is answered directly
            // with 400 and a single-error ErrorList.
            if (!HttpRequestMessageExtensions.CompanyFileIdValueIsValidIfExists(request))
            {
                var invalidGuidError = new ErrorList(
                                       new List<Error>
                                       {
                                           new Error
                                           {
                                               Name =
                                                   ValidationErrorCodes.
                                                   InvalidCompanyFileId.ToString(),
                                               AdditionalDetails = "",
                                               ErrorCode = (int)ValidationErrorCodes.InvalidCompanyFileId,
                                               Message =
                                                   String.Format(
                                                       "Invalid identifier for a company file '{0}'",
                                                       request.GetRawCompanyIdValue()),
                                               Severity = Severity.Expected
                                           }
                                       });

                return request.CreateResponse(HttpStatusCode.BadRequest, invalidGuidError);
            }

            return
                await base.SendAsync(request, cancellationToken);
        }

        /// <summary>
        /// Log outgoing response
        /// </summary>
        private async Task LogOnExit(HttpRequestMessage request, HttpResponseMessage response, Stopwatch stopwatch)
        {
            // Log exit
            var correlationContext = request.GetApiRequestContext();

            if (correlationContext != null)
            {
                var builder = new StringBuilder();
                // Placeholder {0} is ";". This gives a line such as "<request
                // data>;ResponseCode=400;<response data>;ElapsedMilliseconds=12".
                builder.AppendFormat("{1}{0}ResponseCode={2}{0}{3}{0}ElapsedMilliseconds={4}",
                                     ";",
                                     request.Serialize(correlationContext, "GateExit"),
                                     (int)response.StatusCode,
                                     response.Serialize(),
                                     stopwatch.ElapsedMilliseconds
                    );

                // The request body is added only for a 500 on POST or PUT that has content.
                if (response.StatusCode == HttpStatusCode.InternalServerError && (request.Method == HttpMethod.Post || request.Method == HttpMethod.Put) && request.Content != null)
                {
                    string requestData = await request.Content.ReadAsStringAsync();
                    builder.AppendFormat("{0}RequestData={1}", ";", requestData);
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // For 401 the response body is appended to the exit line.
                    string responseData = await response.Content.ReadAsStringAsync();
                    builder.AppendFormat("{0}ResponseData={1}", ";", responseData);
                }

                // For 400, including the invalid company file id response built in GetResponse,
                // the error body is appended.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    string responseData = await response.Content.ReadAsStringAsync();
                    builder.AppendFormat("{0}ResponseData={1}", ";", responseData);
                }
                LogWriter.Do(t=>t.LogInformation(request, builder.ToString()));
                // Flushes after each exit line, so entry and exit records for the request are
                // written out once the response is ready.
                LogWriter.Flush();
            }
        }

        /// <summary>
        /// Get the developer key from the specified request
        /// </summary>
        protected string GetRawDeveloperKey(HttpRequestMessage request)
        {
            // Matches the header name case-insensitively, flattens all values and takes the first
            // one, or null when the header is absent. For example, "X-MYOBAPI-KEY: abc" yields
            // "abc".
            return request.Headers.Where(x => string.Equals(x.Key, "x-myobapi-key", StringComparison.InvariantCultureIgnoreCase)).SelectMany(t=>t.Value).FirstOrDefault();
        }
    }
}
