/*
 * Carries an IApiRequestContext on a request in its Properties bag under one key. It also turns a
 * request with its context, or a response's content headers, into key/value text through
 * SplunkFormatHelper for the log. GetApiRequestContext returns only what SetApiRequestContext
 * stored earlier on the same request message.
 */
using System.Net.Http;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Extensions
{
    public static class HttpMessageExtensions
    {
        private const string ApiRequestContextKey = "ApiRequestContext";

        /// <summary>
        /// The context of the request: the one set on it.
        /// </summary>
        public static IApiRequestContext GetApiRequestContext(this HttpRequestMessage request)
        {
            object context;
            if (request.Properties.TryGetValue(ApiRequestContextKey, out context))
            {
                // A value of another type stored under this key would make the cast throw.
                return (IApiRequestContext)context;
            }

            return null;
        }

        public static void SetApiRequestContext(this HttpRequestMessage request, IApiRequestContext context)
        {
            // The indexer replaces any context set earlier.
            request.Properties[ApiRequestContextKey] = context;
        }

        /// <summary>
        /// The request and who makes it, for the log.
        /// </summary>
        public static string Serialize(this HttpRequestMessage request, IApiRequestContext context, string stage)
        {
            // The context must not be null, since its members are read directly.
            return SplunkFormatHelper.Format(
                "Stage", stage,
                "RequestId", context.CorrelationId,
                "CompanyFileId", context.CompanyFileId,
                "Username", context.Username,
                "Method", request.Method,
                "Uri", request.RequestUri);
        }

        /// <summary>
        /// The content of the response, for the log.
        /// </summary>
        public static string Serialize(this HttpResponseMessage response)
        {
            // A response without content logs both header values as null.
            var headers = response.Content == null ? null : response.Content.Headers;
            return SplunkFormatHelper.Format(
                "ContentType", headers == null ? null : headers.ContentType,
                "ContentLength", headers == null ? null : headers.ContentLength);
        }
    }
}
