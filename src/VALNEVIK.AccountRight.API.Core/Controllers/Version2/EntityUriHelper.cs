/*
 * Walks an entity graph by reflection and rewrites the Uri of each BaseLink it reaches, so links
 * point at the route for the current host and data centre. UpdateBaseLinkUri first handles the
 * object itself if it derives from BaseLink. It then looks at each public property: BaseLink
 * properties are rewritten, while DataContract classes, arrays, IList<> and IEnumerable<>
 * properties are recursed into. For each link, GetResourceRouteDetails reads the
 * UriResourceRouteAttribute on the link's type, and RewriteBaseLinkUri turns that attribute and
 * the link UID into a Uri through LinkerExtensions.RewriteUrlLink.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.Http.Routing;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Adapter.Common;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using System;
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public class EntityUriHelper
    {
        public static void UpdateBaseLinkUri(object entity, IApiHostingConfiguration configuration, UrlHelper url, string dataCentreLocationCode)
        {
            // IsSubclassOf excludes BaseLink itself, so an object whose runtime type is exactly
            // BaseLink is not rewritten here.
            if (entity.GetType().IsSubclassOf(typeof(BaseLink)))
            {
                // The attribute is read from the runtime type, and First() means a BaseLink
                // subclass without UriResourceRouteAttribute throws InvalidOperationException.
                var attribute = GetResourceRouteDetails(entity.GetType());
                var link = (BaseLink) entity;
                link.Uri = RewriteBaseLinkUri(attribute, entity, link.UID.ToString(), configuration, url, dataCentreLocationCode);
            }
            // The branches are tried in order and the first match wins. A property typed as a
            // BaseLink subclass is rewritten but not recursed into, so links nested inside a link
            // are not visited.
            foreach (var property in entity.GetType().GetProperties())
            {
                // i.e. DefaultAddress1 : Address{Street:..., City:..., State..., etc}
                if (property.PropertyType.IsSubclassOf(typeof(BaseLink)))
                {
                    var attribute = GetResourceRouteDetails(property.PropertyType);
                    // The attribute comes from the declared property type, not the value's runtime
                    // type. A null link is skipped rather than created.
                    var link = (BaseLink) property.GetMethod.Invoke(entity, null);
                    if (link == null) continue;

                    // The link, not the parent entity, is passed so any RouteNameProperty or
                    // ControllerNameProperty is read from the link object.
                    link.Uri = RewriteBaseLinkUri(attribute, link, link.UID.ToString(), configuration, url, dataCentreLocationCode);
                }

                    // Is it another object, like an Address => City
                else if (property.PropertyType.IsClass && property.PropertyType.GetCustomAttributes(typeof(DataContractAttribute), true).Any())
                {
                    // Only class types marked with DataContractAttribute (inherited lookup) are
                    // followed, so plain classes such as string are skipped.
                    var value = property.GetMethod.Invoke(entity, null);
                    if (value == null) continue;

                    // Recursively call
                    UpdateBaseLinkUri(value, configuration, url, dataCentreLocationCode);
                }

                    // Any arrays, like SaleItemBill{Lines : SaleItemBillLine}
                else if (property.PropertyType.IsArray)
                {
                    var items = (Array) property.GetValue(entity);
                    // A null array is treated as empty, and null elements are skipped before
                    // recursing.
                    foreach (var item in (items ?? new object[] {}).Cast<object>().Where(obj => obj != null))
                        UpdateBaseLinkUri(item, configuration, url, dataCentreLocationCode);
                }

                    // Any lists inside the object, like SaleItemBill{Lines : IList<SaleItemBillLine>)
                else if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof (IList<>))
                {
                    // This matches only properties declared exactly as IList<T>. A property
                    // declared as List<T> has generic definition List<> and falls through to no
                    // branch.
                    var items = (IList) property.GetValue(entity);
                    foreach (var item in (items ?? new object[] {}).Cast<object>().Where(obj => obj != null))
                        UpdateBaseLinkUri(item, configuration, url, dataCentreLocationCode);
                }
                else if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof (IEnumerable<>))
                {
                    // As with the list branch, only properties declared exactly as IEnumerable<T>
                    // match, and a null value is treated as empty.
                    var items = (IEnumerable<object>)property.GetValue(entity);
                    foreach (var item in (items ?? new object[] { }).Where(obj => obj != null))
                        UpdateBaseLinkUri(item, configuration, url, dataCentreLocationCode);
                }
            }
        }

        // Attempts to create the attribute from whatever routes may be found on the attribute
        public static UriResourceRouteAttribute GetResourceRouteDetails(Type resourceType)
        {
            // Attributes inherited from base classes count, and when several are present the first
            // one returned by reflection is used.
            return resourceType.GetCustomAttributes(typeof (UriResourceRouteAttribute), true).Cast<UriResourceRouteAttribute>().First();
        }

        private static Uri RewriteBaseLinkUri(UriResourceRouteAttribute attribute, object entity, string identifier, IApiHostingConfiguration configuration, UrlHelper url, string dataCentreLocationCode)
        {
            // If RouteNameProperty is set, the route name comes from that named property on the
            // entity, looked up among its non-public instance properties. Otherwise the fixed
            // RouteName on the attribute is used.
            var detailRouteName = attribute.RouteName;
            if (attribute.RouteNameProperty != null)
            {
                detailRouteName = (string)entity.GetType()
                    .GetProperty(attribute.RouteNameProperty, BindingFlags.GetProperty | BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(entity);
            }

            // ControllerNameProperty works the same way as RouteNameProperty, overriding the
            // attribute's fixed ControllerName.
            var controllerName = attribute.ControllerName;
            if (attribute.ControllerNameProperty != null)
            {
                controllerName = (string)entity.GetType()
                    .GetProperty(attribute.ControllerNameProperty, BindingFlags.GetProperty | BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(entity);
            }

            // The route values are the attribute prefix, the controller name (passed through Maybe
            // with an empty-string fallback) and the link UID as id.
            var uri = LinkerExtensions.RewriteUrlLink(url, configuration, detailRouteName, new {prefix = attribute.Prefix, controller = controllerName.Maybe(t => t, string.Empty), id = identifier}, dataCentreLocationCode);

            // The returned string is wrapped in a Uri through Maybe, with null as the fallback.
            return uri.Maybe(t => new Uri(t), null);
        }
    }
}
