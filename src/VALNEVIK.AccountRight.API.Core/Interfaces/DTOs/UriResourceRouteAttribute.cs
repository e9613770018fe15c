using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    /// <summary>
    /// Names the route used to build the URI of an entity type. The *Property members name a non-public instance
    /// property of the entity whose value replaces the fixed route or controller name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UriResourceRouteAttribute : Attribute
    {
        public string RouteName { get; set; }

        public string RouteNameProperty { get; set; }

        public string Prefix { get; set; }

        public string ControllerName { get; set; }

        public string ControllerNameProperty { get; set; }
    }
}
