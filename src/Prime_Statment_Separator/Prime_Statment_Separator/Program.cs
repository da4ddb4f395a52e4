/*
 * Splits a combined monthly statement PDF into one PDF per distributor. Main takes the newest
 * matching PDF, reads each page's text between "City" and "Country", and treats a page as the
 * start of a new distributor when that text has not been seen before. The start pages, plus one
 * past the last page, mark ranges that SplitAndSaveInterval copies into a folder named for the
 * previous month.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.exceptions;
using iTextSharp.text.pdf.parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


namespace ConsolePdfSplitter
{
    class Program
    {
        static void Main(string[] args)
        {

            // get file name with dapup : because this app depend on copyier or downloader function 
            string MyFileName = ReturnFileName_IsValid();

            string FolderPath = @"C:\MIS\ReportExtractor\Downloader\Temp\Prepaid Prime Statement ";
            DateTime date = DateTime.Now;

            // Output folder and file names use the previous month, so a run in March writes to a
            // "February yyyy" folder.
            date = date.AddMonths(-1);

            string Directory = FolderPath + date.ToString("MMMM yyyy");




            if (!System.IO.Directory.Exists(Directory))
                System.IO.Directory.CreateDirectory(Directory);
            Console.WriteLine("Create or found File Sucessfully!!");

            List<int> index = new List<int>();

            List<string> chekStatment = new List<string>();
            List<string> chekDap = new List<string>();

            var reader = new PdfReader(MyFileName);
            Console.WriteLine("Read PDF File Sucessfully!!");





            string Distributers = "";

            index.Add(1);
            int DepIndex = 0;

            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                ITextExtractionStrategy strategy = new SimpleTextExtractionStrategy();
                string text = PdfTextExtractor.GetTextFromPage(reader, i, strategy);
                text = Encoding.UTF8.GetString(Encoding.Convert(Encoding.Default, Encoding.UTF8, Encoding.Default.GetBytes(text)));
                // An empty result (no City/Country) is always "contained", so such pages never
                // start a new distributor and stay with the previous range.
                if (!Distributers.Contains(getBetween(text, "City", "Country")))
                {
                    chekStatment.Add(getBetween(text, "City", "Country"));
                    if (text.Contains("10000"))
                    {
                        DepIndex = text.IndexOf("10000", 0);
                        // Takes 12 characters starting at the first "10000" as the code used in
                        // the file name; pages without it get "Non".
                        chekDap.Add(text.Substring(DepIndex, 12));
                    }
                    else chekDap.Add("Non");
                    // Page 1 is already in index, so only later start pages are added.
                    if (i != 1)
                        index.Add(i);
                }
                Distributers = Distributers + getBetween(text, "City", "Country");
            }
            // End marker so the last range gets a length: index [1,4,7] with 9 pages becomes
            // [1,4,7,10], giving pages 1-3, 4-6 and 7-9.
            index.Add(reader.NumberOfPages + 1);





            Program pPdf = new Program();
            int PdfindexToStart = 1;
            int PagesNumber;

            date = DateTime.Now;

            date = date.AddMonths(-1);

            string MonthOfFile = date.ToString("MMMM");

            string YearOfFile = date.ToString("yyyy");



            for (int i = 0; i < (index.Count - 1); i++)
            {

                string[] DistributorName = chekStatment[i].Split('\n');

                PagesNumber = index[i + 1] - index[i];

                PdfindexToStart = index[i];

                // Element [1] is the second line of the City-to-Country text, since element [0]
                // holds whatever follows "City" on its own line.
                pPdf.SplitAndSaveInterval(MyFileName, Directory, PdfindexToStart, PagesNumber, DistributorName[1] + " " + chekDap[i] + " " + MonthOfFile + " " + YearOfFile);
            }

            Console.WriteLine("  ---------------    Misson is Completed!!  ------------");
            Console.ReadKey();
        }


        /// <summary>
        /// Searches the folder and its subfolders for PDFs whose path contains "Prepaid Prime
        /// Statement ALL" and that were last written in the current month and year. Returns the
        /// most recently written one, or an empty string when none match.
        /// </summary>
        static string ReturnFileName_IsValid()
        {


            string month = DateTime.Now.ToString("MMMM yyyy");
            string FolderPath = @"C:\MIS\ReportExtractor\Downloader\Temp\";


            List<string> files = Directory.EnumerateFiles(FolderPath, "*.pdf", SearchOption.AllDirectories)
            .Where(x => File.GetLastWriteTime(x).ToString("MMMM yyyy") == month && x.Contains("Prepaid Prime Statement ALL"))
            .OrderBy(x => File.GetLastWriteTime(x))
           .ToList();


            if (files.Count > 0)
            {
                Console.WriteLine("it reads more than one file no of them : "+files.Count);
                Console.WriteLine("the dile name and date : " + files[files.Count-1]);
                return files[files.Count-1];
            }
            else
                return "";


        }

        /// <summary>
        /// Returns the text after the first strStart up to the next strEnd. For example,
        /// "CityX\nAcme\nCountry" gives "X\nAcme\n". Returns an empty string if either marker is
        /// absent.
        /// </summary>
        public static string getBetween(string strSource, string strStart, string strEnd)
        {
           
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start, End;
                Start = strSource.IndexOf(strStart, 0) + strStart.Length;
                End = strSource.IndexOf(strEnd, Start);
                return strSource.Substring(Start, End - Start);

            }
            else
                return "";
           
        }


        /// <summary>
        /// Copies pages startPage through startPage+interval-1 into outputPath\pdfFileName.pdf,
        /// replacing any existing file. It stops early at the source's last page.
        /// </summary>
        void SplitAndSaveInterval(string pdfFilePath, string outputPath, int startPage, int interval
            , string pdfFileName
            )
        {
            using (PdfReader reader = new PdfReader(pdfFilePath))
            {
                Document document = new Document();
                PdfCopy copy = new PdfCopy(document,
                    new FileStream(Path.Combine(outputPath, pdfFileName + ".pdf"), FileMode.Create));
                document.Open();
                for (int i = startPage; i < startPage + interval; i++)
                {
                    if (reader.NumberOfPages >= i)
                    {
                        copy.AddPage(copy.GetImportedPage(reader, i));
                    }
                    else
                    {
                        break;
                    }
                }
                document.Close();
            }
        }


    }

}
