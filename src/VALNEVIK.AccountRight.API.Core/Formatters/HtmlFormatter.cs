/*
 * A write-only media type formatter that renders any response object as text/html through its
 * ToHtml extension and never reads request bodies.
 */
#region Using Directives

using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Formatters
{
    /// <summary>
    /// HTML formatter.
    /// </summary>
    public class HtmlFormatter : MediaTypeFormatter
    {
        public HtmlFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
            // UTF8Encoding(false) writes no byte-order mark.
            SupportedEncodings.Add(new UTF8Encoding(false));
        }

        public override Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, TransportContext transportContext)
        {
            return Task.Factory.StartNew(delegate
            {
                // Content-Type is overwritten with plain text/html, with no charset parameter. The
                // write itself runs as a task on the default scheduler.
                content.Headers.ContentType = new MediaTypeHeaderValue("text/html");
                value.ToHtml(writeStream);
            });
        }

        public override bool CanReadType(Type type)
        {
            // Returning false means the formatter is never chosen for reading request bodies.
            return false;
        }

        public override bool CanWriteType(Type type)
        {
            return true;
        }
    }
}
