/*
 * Converts an in-memory XPS document to PDF bytes with the Syncfusion XPS converter, saving the
 * result to a memory stream and returning a copy of its contents. A failed conversion is logged as
 * a warning and the original exception is rethrown.
 */
using System.IO;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using Syncfusion.Pdf;
using Syncfusion.XPS;

namespace VALNEVIK.AccountRight.API.Core
{
    public class PdfConverter : IPdfConverter
    {
        private readonly IApiRequestLogWriter _logWriter;

        public PdfConverter(IApiRequestLogWriter logWriter)
        {
            _logWriter = logWriter;
        }

        public byte[] ConvertXpsToPdf(byte[] xps)
        {
            var converter = new XPSToPdfConverter();
            using (var memoryStream = new MemoryStream())
            {
                PdfDocument document = null;
                try
                {
                    document = converter.Convert(xps);
                    document.Save(memoryStream);
                }
                catch
                {
                    _logWriter.LogWarning("API integration with SyncFusion is broken!!!");
                    throw;
                }
                finally
                {
                    // document stays null if Convert threw, so there is nothing to close; being in
                    // finally, the close also runs when Save fails.
                    if (document != null)
                    {
                        document.Close(true);
                    }
                }

                // ToArray copies the bytes out before the using block disposes the stream.
                return memoryStream.ToArray();
            }
        }
    }
}
