/*
 * Tests that run Program.Main through reflection inside a fresh temporary working directory, after
 * writing sample statement PDFs with iTextSharp. Each run is expected to end in an exception,
 * which RunMain unwraps so a test can tell the normal finish from a failure. The tests then check
 * the PDFs written to the month folder, along with the getBetween helper.
 */
using ConsolePdfSplitter;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Prime_Statment_Separator.Tests
{
    // The tests change the working directory, so they stay in this one class.
    public class ProgramTests
    {
        const string InputFolder = @"C:\MIS\ReportExtractor\Downloader\Temp\";

        /// <summary>
        /// Last month's name and year, so a run in January gives December of the previous year.
        /// </summary>
        static readonly string MonthAndYear = DateTime.Now.AddMonths(-1).ToString("MMMM yyyy");

        static readonly string MonthFolder = InputFolder + "Prepaid Prime Statement " + MonthAndYear;

        static void WritePdf(string path, params string[][] pages)
        {
            Document document = new Document();
            PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));
            document.Open();
            foreach (string[] page in pages)
            {
                // Each string array becomes its own page, with one paragraph per line.
                document.NewPage();
                foreach (string line in page)
                    document.Add(new Paragraph(line));
            }
            document.Close();
        }

        // A fresh working directory whose input folder holds a statement from this month last year.
        static void StartInFreshFolderWithOldStatement()
        {
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
            Directory.CreateDirectory(InputFolder);
            string old = Path.Combine(InputFolder, "Old Prepaid Prime Statement ALL.pdf");
            WritePdf(old, new[] { "City Aswan", "Old", "Country Egypt" });
            // Backdating the file by a year keeps it from counting as this month's statement.
            File.SetLastWriteTime(old, DateTime.Now.AddYears(-1));
        }

        static Exception RunMain()
        {
            MethodInfo main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // Invoke wraps whatever Main throws in a TargetInvocationException, so the inner
            // exception is returned for the caller to check.
            return Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new string[0] })).InnerException;
        }

        [Fact]
        public void SplitsThisMonthsStatementIntoOnePdfPerDistributor()
        {
            StartInFreshFolderWithOldStatement();
            // An earlier statement this month, found after the newest one.
            string earlier = Path.Combine(Directory.CreateDirectory(Path.Combine(InputFolder, "Earlier")).FullName, "Prepaid Prime Statement ALL.pdf");
            WritePdf(earlier, new[] { "City Luxor", "Earlier", "Country Egypt" });
            // The first day of this month keeps this file within the month but older than the
            // statement written next.
            File.SetLastWriteTime(earlier, new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1));
            WritePdf(Path.Combine(InputFolder, "Prepaid Prime Statement ALL.pdf"),
                new[] { "City Cairo", "A", "Country Egypt", "Code 100001234567" },
                new[] { "Totals" },
                new[] { "City Giza", "B", "Country Egypt" },
                new[] { "City Tanta", "C", "Country Egypt", "100009876543" },
                new[] { "City Tanta", "C", "Country Egypt" });

            // Even a successful split is expected to end with an InvalidOperationException.
            Assert.IsType<InvalidOperationException>(RunMain());

            // The Totals page has no City line, so it stays with A, giving A 2 pages. The two
            // consecutive Tanta pages join into C's 2 pages. B has no code, so "Non" takes its
            // place.
            string[] expected = { "A 100001234567 ", "B Non ", "C 100009876543 " };
            Assert.Equal(expected.Select(name => name + MonthAndYear + ".pdf"),
                Directory.GetFiles(MonthFolder).Select(Path.GetFileName).OrderBy(name => name));
            int[] pages = expected.Select(name => new PdfReader(Path.Combine(MonthFolder, name + MonthAndYear + ".pdf")).NumberOfPages).ToArray();
            Assert.Equal(new[] { 2, 1, 2 }, pages);
        }

        [Fact]
        public void ThrowsBeforeWritingWhenNoStatementIsFromThisMonth()
        {
            StartInFreshFolderWithOldStatement();

            // Any other exception means Main stopped before writing anything.
            Assert.IsNotType<InvalidOperationException>(RunMain());

            Assert.Empty(Directory.GetFiles(MonthFolder));
        }

        [Fact]
        public void GetBetweenTakesTheTextBetweenTheMarkers()
        {
            // The result is the text after the first marker up to the second, and it is empty when
            // either marker is missing.
            Assert.Equal(" Cairo\nA\n", Program.getBetween("City Cairo\nA\nCountry Egypt", "City", "Country"));
            Assert.Equal("", Program.getBetween("Cairo\nA\nCountry Egypt", "City", "Country"));
            Assert.Equal("", Program.getBetween("City Cairo\nA\n", "City", "Country"));
        }
    }
}
