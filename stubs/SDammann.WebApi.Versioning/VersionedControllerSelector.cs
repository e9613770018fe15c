// Stand-in for SDammann.WebApi.Versioning, which can't be had here: the package registry here does not serve it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;

namespace SDammann.WebApi.Versioning
{
    /// <summary>
    /// Selects a controller by name and API version. The controllers are the types found through the
    /// configuration's <see cref="IAssembliesResolver"/> and <see cref="IHttpControllerTypeResolver"/>; a
    /// controller's version is the N of a "VersionN" segment of its namespace, 0 when there is none. How a request
    /// names its controller is up to the subclass (<see cref="GetControllerIdentificationFromRequest"/>).
    /// </summary>
    public abstract class VersionedControllerSelector : IHttpControllerSelector
    {
        public const string ControllerSuffix = "Controller";
        public const string ControllerRouteKey = "controller";

        private static readonly Regex VersionSegment = new Regex(@"^Version(?<version>\d+)$", RegexOptions.IgnoreCase);

        private readonly HttpConfiguration _configuration;
        private readonly Lazy<Dictionary<ControllerIdentification, List<HttpControllerDescriptor>>> _controllers;

        protected VersionedControllerSelector(HttpConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            _configuration = configuration;
            _controllers = new Lazy<Dictionary<ControllerIdentification, List<HttpControllerDescriptor>>>(FindControllers);
        }

        public HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            var identification = GetControllerIdentificationFromRequest(request);
            List<HttpControllerDescriptor> descriptors;
            if (identification == null || !_controllers.Value.TryGetValue(identification, out descriptors))
            {
                var response = request.CreateErrorResponse(
                    HttpStatusCode.NotFound,
                    string.Format("No HTTP resource was found that matches the request URI '{0}'.", request.RequestUri));
                throw new HttpResponseException(response);
            }

            if (descriptors.Count > 1)
            {
                throw new InvalidOperationException(string.Format(
                    "Multiple types were found that match the controller {0}: {1}",
                    identification,
                    string.Join(", ", descriptors.Select(d => d.ControllerType.FullName))));
            }

            return descriptors[0];
        }

        public IDictionary<string, HttpControllerDescriptor> GetControllerMapping()
        {
            return _controllers.Value
                .Where(c => c.Value.Count == 1)
                .ToDictionary(c => c.Key.ToString(), c => c.Value[0], StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The name and version of the controller the request is for; null when there is none.
        /// </summary>
        protected abstract ControllerIdentification GetControllerIdentificationFromRequest(HttpRequestMessage request);

        /// <summary>
        /// The "controller" value of the request's route data (null when the route gives none). Throws a
        /// <see cref="NullReferenceException"/> when the request has no route data.
        /// </summary>
        protected virtual string GetControllerNameFromRequest(HttpRequestMessage request)
        {
            IHttpRouteData routeData = request.GetRouteData();
            object controllerName;
            routeData.Values.TryGetValue(ControllerRouteKey, out controllerName);
            return controllerName == null ? null : controllerName.ToString();
        }

        private Dictionary<ControllerIdentification, List<HttpControllerDescriptor>> FindControllers()
        {
            var assembliesResolver = _configuration.Services.GetAssembliesResolver();
            var typeResolver = _configuration.Services.GetHttpControllerTypeResolver();

            var controllers = new Dictionary<ControllerIdentification, List<HttpControllerDescriptor>>();
            foreach (var type in typeResolver.GetControllerTypes(assembliesResolver))
            {
                var name = type.Name.EndsWith(ControllerSuffix, StringComparison.OrdinalIgnoreCase)
                    ? type.Name.Substring(0, type.Name.Length - ControllerSuffix.Length)
                    : type.Name;
                var identification = new ControllerIdentification(name, GetControllerVersion(type));

                List<HttpControllerDescriptor> descriptors;
                if (!controllers.TryGetValue(identification, out descriptors))
                {
                    descriptors = new List<HttpControllerDescriptor>();
                    controllers.Add(identification, descriptors);
                }

                if (descriptors.All(d => d.ControllerType != type))
                {
                    descriptors.Add(new HttpControllerDescriptor(_configuration, name, type));
                }
            }

            return controllers;
        }

        private static int GetControllerVersion(Type controllerType)
        {
            var version = 0;
            foreach (var segment in (controllerType.Namespace ?? string.Empty).Split('.'))
            {
                var match = VersionSegment.Match(segment);
                if (match.Success)
                {
                    version = int.Parse(match.Groups["version"].Value);
                }
            }

            return version;
        }
    }
}
