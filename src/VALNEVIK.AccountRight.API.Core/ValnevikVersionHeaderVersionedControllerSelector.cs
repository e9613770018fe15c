/*
 * Picks the versioned controller for a request from its route data and the API version carried by
 * the request. The controller name from the base selector is prefixed with the route's prefix
 * value. Routes not marked versioned get version 0, while versioned routes must supply version 1
 * or 2, or else the request ends with a 400 validation error.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Extensions;
using SDammann.WebApi.Versioning;

namespace VALNEVIK.AccountRight.API.Core
{
    public sealed class ValnevikVersionHeaderVersionedControllerSelector : VersionedControllerSelector
    {
        /// <summary>
        /// Route value keys read from the matched route's data.
        /// </summary>
        private const string IsVersionedKey = "versioned";
        private const string PrefixKey = "prefix";

        private readonly Regex _versionMatch = new Regex("v(?<version>\\d+)");

        public ValnevikVersionHeaderVersionedControllerSelector(HttpConfiguration configuration) : base(configuration)
        {
        }

        private static bool IsVersioned(HttpRequestMessage request)
        {
            IHttpRouteData routeData = request.GetRouteData();
            object value;
            // A missing versioned value counts as unversioned.
            return routeData.Values.TryGetValue(IsVersionedKey, out value) && (bool)value;
        }

        private static string GetPrefix(HttpRequestMessage request)
        {
            IHttpRouteData routeData = request.GetRouteData();
            object value;
            routeData.Values.TryGetValue(PrefixKey, out value);
            // A missing prefix yields null, which string concatenation treats as empty.
            return (string)value;
        }

        protected override ControllerIdentification GetControllerIdentificationFromRequest(HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            string controllerName;
            HttpResponseMessage errorResponse;
            try
            {
                controllerName = GetControllerNameFromRequest(request);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException while reading the controller name becomes a 404 Not
                // Found that carries the x-valnevik-webapiexception header.
                errorResponse = request.CreateResponse(HttpStatusCode.NotFound);
                errorResponse.Headers.Add("x-valnevik-webapiexception", "V1.0");
                throw new HttpResponseException(errorResponse);
            }
            // For example, prefix Sales and controller Invoice give the identifier SalesInvoice.
            string controllerIdentifier = GetPrefix(request) + controllerName;
            if (!IsVersioned(request))
            {
                return new ControllerIdentification(controllerIdentifier, 0);
            }

            int? version = request.GetApiVersion();
            // A null, 0 or above-2 version is rejected, and the error message names
            // x-myobapi-version.
            if (!version.HasValue || version == 0 || version > 2)
            {
                errorResponse = ValidationErrorCodes.InvalidPropertyValue.ValidationErrorCodesToMessage(
                        request, 
                        HttpStatusCode.BadRequest,
                        string.Format("Unsupported value for {0}", "x-myobapi-version"), 
                        severity: Severity.Error);

                throw new HttpResponseException(errorResponse);
            }

            return new ControllerIdentification(controllerIdentifier, version);
        }
    }
}
