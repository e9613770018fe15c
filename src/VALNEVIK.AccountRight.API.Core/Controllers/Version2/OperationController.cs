using System.Threading.Tasks;
using System.Web.Http;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using System.Net.Http;
using System.Net.Http.Formatting;
using System;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.Core.Utilities.Diagnostics;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    /// <summary>
    /// Provides a VALNEVIK.AccountRight.API.Core.Controllers.Version2.OperationControllerProxy`2 service through a REST based Web API controller set.
    /// 
    /// Operation based controllers do not support Get, Put, or Delete
    /// </summary>
    /// <typeparam name="TRequest">The request type being parsed in.</typeparam>
    /// <typeparam name="TResponse">The response type being parsed out.</typeparam>
    public class OperationController<TRequest, TResponse> : OperationController<TRequest, TResponse, OperationControllerProxy<TRequest, TResponse>>
        where TRequest : class
        where TResponse : class
    {
        /// <summary>
        /// Convenience form that uses the default OperationControllerProxy for TProxy.
        /// </summary>
        public OperationController(IApiConfiguration configuration, IApiRequestContext requestContext, IHuxleyDomainManager huxleyDomainManager, IApiRequestLogWriter requestLogWriter)
            : base(configuration, requestContext, huxleyDomainManager, requestLogWriter)
        {
        }
    }

    /// <summary>
    /// <para>
    /// Provides an VALNEVIK.AccountRight.API.Core.Controllers.Version2.OperationControllerProxy`2 service through a REST based Web API controller set.
    /// To preserve adapter assembly dependency, this has been moved out into a distinct controller class.
    /// </para>
    /// <para>
    /// Operation based controllers do not support Get, Put, or Delete.
    /// </para>
    /// </summary>
    /// <typeparam name="TRequest">The request type being parsed in.</typeparam>
    /// <typeparam name="TResponse">The response type being parsed out.</typeparam>
    /// <typeparam name="TProxy">The proxy used by the control to process the request.</typeparam>
    public class OperationController<TRequest, TResponse, TProxy> : BaseController, IOperationController
        where TRequest : class
        where TResponse : class
        where TProxy : IOperationControllerProxy
    {
        /// <summary>
        /// Used to write logging.
        /// </summary>
        protected IApiRequestLogWriter RequestLogWriter;

        /// <summary>
        /// The operation controller implementation that should be handling the req.
        /// </summary>
        protected IOperationControllerProxy Proxy;

        /// <summary>
        /// The configuration used when setting up the proxy.
        /// </summary>
        protected readonly IApiConfiguration ApiConfiguration;

        /// <summary>
        /// The domain manager builds the proxy. This controller owns it and disposes it in Dispose.
        /// </summary>
        public OperationController(IApiConfiguration configuration, IApiRequestContext requestContext, IHuxleyDomainManager huxleyDomainManager, IApiRequestLogWriter requestLogWriter)
        {
            RequestLogWriter = requestLogWriter;
            ApiConfiguration = configuration;
            // The cast throws InvalidCastException if the returned object does not implement
            // IOperationControllerProxy.
            Proxy = (IOperationControllerProxy)huxleyDomainManager.OperationProxyAndUnwrap<TProxy, TRequest, TResponse>(requestContext);
        }

        /// <summary>
        /// The default page size of greater or equal to zero or less than and equal to the MaxPageSize to be shown.
        /// </summary>
        protected int DefaultPageSize => 400;

        /// <summary>
        /// The max page size to show.
        /// </summary>
        protected int MaxPageSize => 1000;

        /// <summary>
        /// <para>
        /// This can be overridden to supply extra routing details from the HTTP Response returned from the operation.
        /// </para>
        /// <para>
        /// If null it will return empty object regardless of the optional parameter specified in the audit attribute.
        /// </para>
        /// </summary>
        /// <param name="attribute">The routing details from the attribute specified for the example factory and fixture to build.</param>
        /// <param name="entity">The Response entity that has been processed.</param>
        /// <returns>The optional parameter to be provided to the example factory method.</returns>
        protected virtual object GetRouteValues(UriResourceRouteAttribute attribute, TResponse entity)
        {
            // The base class supplies no extra route values. Overrides return an object of route
            // values.
            return null;
        }

        /// <summary>
        ///  When requests are sent to this method it will determine the correct class <typeparamref name="TProxy"/> to process it, and it will
        /// be handled using the classes <see cref="IOperationControllerProxy.Process(System.Uri,string,bool,EntityFormat)"/>
        /// returning back an HTTP response.
        /// </summary>
        /// <param name="generateUris">Optionally used to indicate that no links should be rewritten.</param>
        /// <param name="returnBody">Optionally used to indicate if the body should return the uri only, or the full representation of the object being stored.</param>
        /// <returns>
        /// Depending on the state of the process and the parameter values of <paramref name="returnBody"/> will be as follows:
        /// 
        /// 201 Created - Response body will contain the entire record (default)
        /// 204 No Content - Response body will be empty, and the Location header will contain the entity's Uri
        /// </returns>
        [HttpPost]
        public virtual async Task<HttpResponseMessage> Post([FromUri] bool generateUris = true, [FromUri] bool returnBody = true)
        {
            //Note: This is by default allowed apart from Employee Time Billing Import
            Authorise("POST");

            // Read the incoming data from the request
            string content = await Request.Content.ReadAsStringAsync();

            // Read the expected mime type from the request headers
            var entityFormat = GetContentType();
            // The profiling label is "OperationController::Post(" plus the TRequest name and ")".
            using (new StopwatchProfiling(RequestLogWriter, $"OperationController::Post({typeof(TRequest).Name})"))
            {
                // Process deserialises, validates, executes and serialises. Validation errors
                // surface here as exceptions.
                var operationResponse = Proxy.Process(Request.RequestUri, content, generateUris, entityFormat);

                // Build the return result package
                return CreateResponseMessage(operationResponse, GetMediaType(entityFormat), null, false, returnBody);
            }
        }

        /// <summary>
        /// Only the disposing path marks the object disposed and releases Proxy. A finaliser call,
        /// with disposing false, touches nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (!disposing)
                return;

            // The flag is set before Proxy is disposed, so a repeat call returns early even if
            // Proxy.Dispose threw.
            _disposed = true;

            // Cleanup
            Proxy?.Dispose();
        }

        private bool _disposed;
    }
}
