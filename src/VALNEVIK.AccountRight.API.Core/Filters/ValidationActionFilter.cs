/*
 * Turns model-binding and validation failures into a 400 Bad Request before a Web API action runs.
 * OnActionExecuting checks ModelState and, when it is invalid, flattens every entry that has
 * errors into Error objects through ValidationErrorsFromModelState. That method trims each key
 * with GetPath and converts each error with CreateErrors. The resulting errors are wrapped in an
 * ErrorList that becomes the response body.
 */
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Utilities.Validation;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.ModelBinding;

namespace VALNEVIK.AccountRight.API.Core.Filters
{
    /// <summary>
    /// An action filter that validates that the ModelState for a given action is valid and if not will fill out the
    /// response with 400 Bad Request.
    /// </summary>
    public class ValidationActionFilter : ActionFilterAttribute
    {
        /// <summary>
        /// Executes the action if the ModelState is valid. If it's not valid then the HttpActionContext.Response object is superseeded
        /// with a 400 Bad Request response.
        /// </summary>
        /// <param name="actionContext">The http action context</param>
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (!actionContext.ModelState.IsValid)
            {
                var errors = ValidationErrorsFromModelState(actionContext.ModelState);
                // Assigning Response here stops Web API from invoking the action, so the client
                // receives only this error list.
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.BadRequest, new ErrorList(errors));
                actionContext.Response.Headers.Add(ErrorList.WebApiExceptionHttpHeaderName, "V1.0");
            }
        }

        internal IEnumerable<Error> ValidationErrorsFromModelState(ModelStateDictionary modelState)
        {
            // Entries without errors are skipped, and an entry with several errors yields one
            // Error per error, all sharing the same trimmed path.
            return modelState
                .Where(e => e.Value.Errors.Any())            
                .SelectMany(e => CreateErrors(GetPath(e.Key), e.Value));
        }

        private string GetPath(string key)
        {
            // Drops everything up to the first dot, so a key such as "model.Customer.Name" becomes
            // "Customer.Name", while a key without a dot, such as "Name", is returned unchanged.
            var indexOfDot = key.IndexOf(".");

            if (indexOfDot == -1)
            {
                return key;
            }

            return key.Substring(indexOfDot + 1);
        }

        private static IEnumerable<Error> CreateErrors(string path, ModelState value)
        {
            return value.Errors.Select(e =>
            {
                // These defaults apply to errors with no recognised exception: the binder's
                // message, code 0 and an empty name.
                var errorMessage = e.ErrorMessage;
                var errorCode = 0;
                var name = string.Empty;
                
                // JSON reader, JSON serialization and numeric overflow failures all map to the
                // Json code and name, and each carries the exception's own message.
                if (e.Exception is JsonReaderException)
                {
                    var ex = (JsonReaderException)e.Exception;
                    errorMessage = ex.Message;
                    errorCode = (int) ValidationErrorCodes.Json;
                    name = ValidationErrorCodes.Json.ToString();
                }
                else if (e.Exception is JsonSerializationException)
                {
                    var ex = (JsonSerializationException) e.Exception;
                    errorMessage = ex.Message;
                    errorCode = (int) ValidationErrorCodes.Json;
                    name = ValidationErrorCodes.Json.ToString();
                }
                else if (e.Exception is ValidationResultException)
                {
                    // A ValidationResultException supplies its own message, code and name, so
                    // custom validation errors keep their specific code rather than the Json one.
                    var ex = (ValidationResultException) e.Exception;
                    errorMessage = ex.ValidationResult.Message;
                    errorCode = ex.ValidationResult.ErrorCode;
                    name = ex.ValidationResult.Name;
                }
                else if (e.Exception is System.OverflowException)
                {
                    var ex = (System.OverflowException)e.Exception;
                    errorMessage = ex.Message;
                    errorCode = (int)ValidationErrorCodes.Json;
                    name = ValidationErrorCodes.Json.ToString();
                }

                return Error.CreateError(errorCode, name, errorMessage, path);
            });
        }
    }
}
