namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Converts XPS documents to PDF.
    /// </summary>
    public interface IPdfConverter
    {
        byte[] ConvertXpsToPdf(byte[] xps);
    }
}
