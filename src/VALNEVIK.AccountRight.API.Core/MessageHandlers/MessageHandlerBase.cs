using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using NLog;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    public abstract class MessageHandlerBase : DelegatingHandler
    {
        protected readonly IServiceLogWriter LogWriter;

        protected MessageHandlerBase(IServiceLogWriter logWriter)
        {
            LogWriter = logWriter;
        }

        /// <summary>
        /// Create a new HTTP response message and set the x-valnevik-webapiexception header.
        ///     Given that the x-valnevik-webapiexception header is placed in responses from the WebAPI on the server
        ///     this allows requests on the client with responses from the server to be distinguished from responses
        ///     from the Load Balancer or other servers in between.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        protected virtual async Task<HttpResponseMessage> ProcessResponse(HttpResponseMessage response)
        {
            // A response already carrying the marker passes through unchanged, so its body is kept
            // and it is not logged a second time.
            if (response.Headers.Contains("x-valnevik-webapiexception"))
            {
                return response;
            }

            // See if the content is going to throw a 404, 405 or 406 error.
            if (response.StatusCode == HttpStatusCode.MethodNotAllowed
                || response.StatusCode == HttpStatusCode.NotAcceptable
                || response.StatusCode == HttpStatusCode.NotFound)
            {
                var unknownErrorString = await ExtractResponseMessage(response);
                // The FormatException only carries the body into the log; it is never thrown.
                LogWriter.LogError(response.RequestMessage, LogLevel.Error, unknownErrorString, new FormatException(unknownErrorString));

                // OverRide the message
                var webApiUnknownResponse = new HttpResponseMessage(response.StatusCode);
                // The replacement keeps the 404, 405 or 406 status but not the original body,
                // which reaches the log only.
                webApiUnknownResponse.Headers.Add("x-valnevik-webapiexception", "V1.0");
                return webApiUnknownResponse;
            }

            // Only statuses other than 404, 405 and 406 get here. Any other non-success except 401
            // becomes a bare 500, so a 401 still reaches the client for its auth challenge.
            if (IsErrorResponse(response))
            {
                var unknownErrorMessage = await ExtractResponseMessage(response);
                LogWriter.LogError(response.RequestMessage, LogLevel.Error, unknownErrorMessage, new FormatException(unknownErrorMessage));

                // OverRide the message
                var webApiUnknownResponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                webApiUnknownResponse.Headers.Add("x-valnevik-webapiexception", "V1.0");
                return webApiUnknownResponse;
            }
            return response;
        }

        /// <summary>
        /// Extract the payload from an HttpResponseMessage
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        protected virtual async Task<string> ExtractResponseMessage(HttpResponseMessage response)
        {
            var content = response.Content;
            // A null Content gives an empty string, so the error is still logged.
            return content != null ? await content.ReadAsStringAsync() : string.Empty;
        }

        /// <summary>
        /// Determines if a response is an error.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>
        ///   <c>true</c> if the specified response is error; otherwise, <c>false</c>.
        /// </returns>
        private bool IsErrorResponse(HttpResponseMessage response)
        {
            // With clients 2.1, it was necessary to ignore 401s due to the lack of support for Basic Auth.
            // It can now perform 401 'challenges' / 'retries' and this is now an error response when UnAuthorized
            return !response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.Unauthorized;
        }
    }
}
