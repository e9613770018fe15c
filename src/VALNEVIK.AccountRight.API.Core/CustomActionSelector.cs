/*
 * Replaces Web API action selection so that a GET asking for a PDF goes to the controller method
 * marked with HttpGetDocumentAttribute; any other request uses the standard selector.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Reflection;
using VALNEVIK.AccountRight.API.Core.Utilities;

namespace VALNEVIK.AccountRight.API.Core
{
    public class CustomActionSelector : ApiControllerActionSelector
    {
        public override HttpActionDescriptor SelectAction(HttpControllerContext controllerContext)
        {
            if (controllerContext.Request.Method == HttpMethod.Get && controllerContext.Request.IsPdfRequest())
            {
                var type = controllerContext.Controller.GetType();

                // Public instance methods declared on the controller's own type are searched
                // first, so a marked method there wins over an inherited one.
                var methods = type.GetMethods(BindingFlags.Public|BindingFlags.Instance|BindingFlags.DeclaredOnly);

                // SingleOrDefault throws if more than one method in the searched set carries the
                // attribute; the fallback list from GetMethods() also takes in inherited and
                // public static methods.
                var method =
                    methods.SingleOrDefault(HasGetDocumentAttribute) ??
                    type.GetMethods().SingleOrDefault(HasGetDocumentAttribute);
                
                // a method with the GetDocumentAttribute exists
                if (method != null)
                {
                    return new ReflectedHttpActionDescriptor(controllerContext.ControllerDescriptor, method);
                }
            }

            // Also reached for a PDF GET when no marked method exists.
            return base.SelectAction(controllerContext);
        }

        private bool HasGetDocumentAttribute(MethodInfo m)
        {
            // Compares the exact attribute type, so a subclass of HttpGetDocumentAttribute does
            // not count.
            return m
                .CustomAttributes
                .Any(a => a.AttributeType == typeof(HttpGetDocumentAttribute));
        }
    }
}
