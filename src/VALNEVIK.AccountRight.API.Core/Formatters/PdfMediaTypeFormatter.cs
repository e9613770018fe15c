/*
 * A write-only Web API formatter that sends byte-array results as application/pdf bodies. Only
 * byte[] is accepted for writing, and nothing is ever read.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace VALNEVIK.AccountRight.API.Core.Formatters
{
    public class PdfMediaTypeFormatter : MediaTypeFormatter
    {
        private const string ApplicationPdf = "application/pdf";

        public PdfMediaTypeFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue(ApplicationPdf));
        }

        public override Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, TransportContext transportContext)
        {
            var data = value as byte[];
            // Any value that is not a byte array is rejected before a task is started.
            if (data == null)
            {
                throw new NotSupportedException("expected Stream");
            }
            
            // The write runs on a new task. The content type is set inside it, before the bytes
            // are copied in a single write.
            return Task.Factory.StartNew(() =>
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue(ApplicationPdf);
                    writeStream.Write(data, 0, data.Length);
                });
        }

        public override bool CanReadType(Type type)
        {
            // Request bodies are never read by this formatter.
            return false;
        }

        public override bool CanWriteType(Type type)
        {
            // Only byte[] qualifies, because no other type is assignable to a byte array.
            return typeof(byte[]).IsAssignableFrom(type);
        }
    }
}
