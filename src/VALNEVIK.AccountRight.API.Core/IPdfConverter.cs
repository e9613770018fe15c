/*
 * Converts an XPS document, given as bytes, into PDF bytes.
 */
namespace VALNEVIK.AccountRight.API.Core
{
    public interface IPdfConverter
    {
        byte[] ConvertXpsToPdf(byte[] xps);
    }
}
