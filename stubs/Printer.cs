// Stand-in for the printer, which these machines do not have. It prints nothing: it keeps each
// job it receives as a PDF file in the folder that the environment variable PRINTER_SPOOL names
// (a folder "printer" under the temp path when it is unset).
using System;
using System.IO;

namespace Printing
{
    public static class Printer
    {
        /// <summary>
        /// Takes one print job, a PDF document, and spools it as job-N.pdf.
        /// </summary>
        public static void Print(byte[] document)
        {
            var folder = Environment.GetEnvironmentVariable("PRINTER_SPOOL");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Path.GetTempPath(), "printer");
            }
            Directory.CreateDirectory(folder);

            int jobNo = 1;
            while (File.Exists(Path.Combine(folder, $"job-{jobNo}.pdf")))
            {
                jobNo++;
            }
            File.WriteAllBytes(Path.Combine(folder, $"job-{jobNo}.pdf"), document);
        }
    }
}
