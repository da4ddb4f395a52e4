// Stand-in for iTextSharp 5's text extraction (iTextSharp.text.pdf.parser), which the
// iTextSharp.LGPLv2.Core port lacks: it reads the page's text with PdfPig.
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
    }

    public class SimpleTextExtractionStrategy : ITextExtractionStrategy
    {
    }

    public static class PdfTextExtractor
    {
        // The page's text in reading order, a '\n' between lines.
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            RandomAccessFileOrArray file = reader.SafeFile;
            file.ReOpen();
            byte[] bytes = new byte[file.Length];
            file.ReadFully(bytes);
            file.Close();
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(bytes))
            {
                // This ignores the strategy argument, unlike iTextSharp, which extracts text
                // through it.
                return ContentOrderTextExtractor.GetText(document.GetPage(pageNumber));
            }
        }
    }
}
