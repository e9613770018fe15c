using System;
using System.Linq;
using System.Net.Http;

namespace VALNEVIK.AccountRight.API.Core.Utilities
{
    public static class HttpRequestMessagePdfExtensions
    {
        private const string ApplicationPdf = "application/pdf";

        /// <summary>
        /// True when the request accepts application/pdf (?format=pdf is turned into that Accept header
        /// by the FormatSwitchMessageHandler).
        /// </summary>
        public static bool IsPdfRequest(this HttpRequestMessage request)
        {
            return request.Headers.Accept.Any(a => string.Equals(a.MediaType, ApplicationPdf, StringComparison.OrdinalIgnoreCase));
        }
    }
}
