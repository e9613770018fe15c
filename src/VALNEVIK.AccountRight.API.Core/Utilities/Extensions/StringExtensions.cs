using System;
using System.Globalization;
using System.Text;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Extensions
{
    public static class StringExtensions
    {
        public static string AsFormatString(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// The value as a number, or null when it is not one.
        /// </summary>
        public static long? AsLong(this string value)
        {
            long result;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? (long?)result : null;
        }

        /// <summary>
        /// Decodes base64 text holding UTF-8 (e.g. the "user:password" of a Basic Authorization header).
        /// </summary>
        public static string DecodeBase64String(this string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
