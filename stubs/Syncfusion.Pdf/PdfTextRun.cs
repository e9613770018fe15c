// Stand-in for Syncfusion Essential PDF / XPS (Syncfusion.Pdf, Syncfusion.XPS), which can't be had here: it is a paid library.
namespace Syncfusion.Pdf
{
    /// <summary>
    /// A line of text placed on a page, in points from the page's bottom left corner.
    /// </summary>
    internal sealed class PdfTextRun
    {
        public PdfTextRun(double x, double y, double fontSize, string text)
        {
            X = x;
            Y = y;
            FontSize = fontSize;
            Text = text;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double FontSize { get; private set; }

        public string Text { get; private set; }
    }
}
