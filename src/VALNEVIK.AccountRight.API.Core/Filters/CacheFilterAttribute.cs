/*
 * An action filter that marks each response carrying content as private and must-revalidate, and
 * sets it to expire at once.
 */
using System;
using System.Net.Http.Headers;
using System.Web.Http.Filters;

namespace VALNEVIK.AccountRight.API.Core.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class CacheFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            // Responses with no content are left untouched, since Expires is set on the content
            // headers.
            if (actionExecutedContext.Response != null && actionExecutedContext.Response.Content != null)
            {
                actionExecutedContext.Response.Headers.CacheControl = new CacheControlHeaderValue()
                    {
                        MustRevalidate = true,
                        Private = true
                    };

                // The value -1 is not a valid HTTP date, so it is added without validation rather
                // than through the typed Expires property.
                actionExecutedContext.Response.Content.Headers.TryAddWithoutValidation("Expires", "-1");
            }

            // The base filter still runs after the headers are set.
            base.OnActionExecuted(actionExecutedContext);
        }
    }
}
