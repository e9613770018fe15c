/*
 * Builds log lines of name=value pairs joined by ';': Serialize supplies five request fields, and
 * Format renders each value, null as empty, with password query values masked.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace VALNEVIK.AccountRight.API.Core.Utilities
{
    public static class SplunkFormatHelper
    {
        /// <summary>
        /// Matches the value after ?password= or &amp;password=, in any case, up to &amp; or #:
        /// a&amp;password=x1&amp;y=2 becomes a&amp;password=***&amp;y=2.
        /// </summary>
        private static readonly Regex PasswordParameter = new Regex(@"(?<=[?&]password=)[^&#]*", RegexOptions.IgnoreCase);

        public static string Serialize(HttpRequestMessage request, string stage, string clientIp)
        {
            return Format(
                "Stage", stage,
                "RequestId", request.GetCorrelationId(),
                "Method", request.Method,
                "Uri", request.RequestUri,
                "ClientIp", clientIp);
        }

        internal static string Format(params object[] namesAndValues)
        {
            var pairs = new List<string>();
            // An odd trailing name is dropped.
            for (var i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                var value = namesAndValues[i + 1] == null ? string.Empty : namesAndValues[i + 1].ToString();
                pairs.Add(namesAndValues[i] + "=" + PasswordParameter.Replace(value, "***"));
            }

            return string.Join(";", pairs);
        }
    }
}
