using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FireFormInterfaces;
using FireFormPDF.Forms2023;
using iTextSharp.text.pdf;
using Xunit;

namespace FireFormPDF.Tests
{
    /// <summary>
    /// Print through Render to the printer stand-in, spooling into a folder of each test's own.
    /// </summary>
    public class PrintTests : IDisposable
    {
        /// <summary>
        /// A new Guid per test instance keeps each test's jobs apart from other tests and earlier
        /// runs.
        /// </summary>
        private readonly string spool = Path.Combine(Path.GetTempPath(), "spool-" + Guid.NewGuid());

        public PrintTests()
        {
            Environment.SetEnvironmentVariable("PRINTER_SPOOL", spool);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PRINTER_SPOOL", null);
            if (Directory.Exists(spool))
            {
                Directory.Delete(spool, true);
            }
        }

        /// <summary>
        /// The spooled jobs in order, each a page with the printed page drawn into it.
        /// </summary>
        private PdfReader[] Jobs()
        {
            var count = Directory.GetFiles(spool, "job-*.pdf").Length;
            return Enumerable.Range(1, count).Select(n => new PdfReader(Path.Combine(spool, $"job-{n}.pdf"))).ToArray();
        }

        private static string DrawnPageContent(PdfReader job)
        {
            // Render's page only calls AddTemplate once, so its resources hold a single XObject;
            // Single fails if that ever changes.
            var xObjects = job.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            var drawnPage = (PrStream)PdfReader.GetPdfObject(xObjects.Get(xObjects.Keys.Cast<PdfName>().Single()));
            return Encoding.Latin1.GetString(PdfReader.GetStreamBytes(drawnPage));
        }

        [Theory]
        [MemberData(nameof(Forms.All), MemberType = typeof(Forms))]
        public void Print_SpoolsOneJobPerPageWithTheRecords(Type printClass, PrintParameters.FormKindEnum differentRecipients, int formsPerPage)
        {
            Forms.Create(printClass).Print(Forms.Records(2), new PrintParameters { FormKind = differentRecipients });

            var jobs = Jobs();
            // SaveToFiles writes one page per file and Render sends one job per file, so each job
            // has exactly one page.
            Assert.All(jobs, job => Assert.Equal(1, job.NumberOfPages));
            Forms.AssertPlaced(jobs.Select(DrawnPageContent).ToList(), printClass, 2, formsPerPage);
        }

        [Fact]
        public void Print_MovesPagesRightAndDownAndStretchesThemByTheOffsets()
        {
            var parameters = new PrintParameters { PrePrintedOffset = new PointF(10, 20), PrePrintedSizeOffset = new SizeF(30, 40) };
            new PrintW2_Copy2_2023_FrVwng().Print(Forms.Records(1), parameters);

            var job = Jobs().Single();
            // AddTemplate writes "a b c d e f cm". The groups capture a, d, e and f, giving
            // scaleX, scaleY and the X and Y moves. Here scaleX = 642 / 612, scaleY = 832 / 792
            // and moveY = 792 - 20 - 832 = -60.
            var cm = Regex.Match(Forms.Content(job, 1), @"(\S+) 0 0 (\S+) (\S+) (\S+) cm");
            var m = Enumerable.Range(1, 4).Select(i => float.Parse(cm.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // The Letter page's top left corner (0, 792) lands at (10, 772), its bottom right
            // corner (612, 0) at (652, -60).
            Assert.Equal(10, m[2], 0.01);
            Assert.Equal(772, 792 * m[1] + m[3], 0.01);
            Assert.Equal(652, 612 * m[0] + m[2], 0.01);
            Assert.Equal(-60, m[3], 0.01);
        }
    }
}
