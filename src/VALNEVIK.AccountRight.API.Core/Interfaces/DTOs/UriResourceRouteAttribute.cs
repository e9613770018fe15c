/*
 * Marks a class with route details, given directly or through the name of a property that holds
 * them.
 */
using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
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
