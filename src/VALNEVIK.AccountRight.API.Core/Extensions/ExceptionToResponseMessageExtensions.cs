/*
 * Builds Web API error responses that carry a one-item ErrorList body and an
 * x-valnevik-webapiexception header set to the current API version. One method maps the
 * unsupported-company-file exception to a fixed 501 Not Implemented message. The other builds the
 * same shape from any ValidationErrorCodes value, with status, text and severity chosen by the
 * caller.
 */
using System.Net;
using System.Net.Http;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;

namespace VALNEVIK.AccountRight.API.Core.Extensions
{
    public static class ExceptionToResponseMessageExtensions
    {
        public static HttpResponseMessage ExceptionToMessage(this CompanyFileVersionNoLongerSupportedException _this,
            HttpRequestMessage requestMessage)
        {
            // CreateResponse negotiates the body format from the request. The exception instance
            // itself is not read; only its type selects this message.
            HttpResponseMessage response = requestMessage.CreateResponse(HttpStatusCode.NotImplemented, new ErrorList(new[]
            {
                new Error
                {
                    Message = "CompanyFile version is no longer supported, please upgrade the company file to be compatible this API installation.",
                    AdditionalDetails = "Alternatively use an install of the API that does support this version of the CompanyFile.",
                    Severity = Severity.Error,
                    Name = ValidationErrorCodes.CompanyFileVersionNoLongerSupported.ToString(),
                    ErrorCode = (int)ValidationErrorCodes.CompanyFileVersionNoLongerSupported,
                }
            }));

            response.Headers.Add("x-valnevik-webapiexception", APIConstants.CurrentAPIVersion);
            return response;
        }

        public static HttpResponseMessage ValidationErrorCodesToMessage(
            this ValidationErrorCodes code,
            HttpRequestMessage requestMessage,
            HttpStatusCode statusCode = HttpStatusCode.BadRequest,
            string message = null,
            string additionalMessage = null,
            Severity severity = Severity.Error)
        {
            HttpResponseMessage response = requestMessage.CreateResponse(statusCode, new ErrorList(new[]
            {
                new Error
                {
                    // Null texts become empty strings. Name is the enum member name and ErrorCode
                    // its number, so an undefined value such as (ValidationErrorCodes)999 gives
                    // Name "999".
                    Message = message ?? string.Empty,
                    AdditionalDetails = additionalMessage ?? string.Empty,
                    Severity = severity,
                    Name = code.ToString(),
                    ErrorCode = (int) code,
                }
            }));

            response.Headers.Add("x-valnevik-webapiexception", APIConstants.CurrentAPIVersion);
            return response;
        }
    }
}
