using System.Collections.Generic;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;
using Printing;

namespace FireFormPDF
{
    /// <summary>
    /// Sends PDF files to the printer, one job a file, with every page moved and stretched by the
    /// pre-printed offsets so that the data lines up on pre-printed forms.
    /// </summary>
    public class Render
    {
        private readonly List<string> files;
        private readonly PointF offset;
        private readonly SizeF sizeOffset;

        /// <summary>
        /// offset moves the pages right (X) and down (Y); sizeOffset is added to their drawn width
        /// and height. Both are in points.
        /// </summary>
        public Render(List<string> files, PointF offset, SizeF sizeOffset)
        {
            this.files = files;
            this.offset = offset;
            this.sizeOffset = sizeOffset;
        }

        public void PrintPdf()
        {
            // By default numbers are written with two decimals, which moves a stretched page by
            // up to half a point.
            ByteBuffer.HighPrecision = true;
            foreach (var file in files)
            {
                var reader = new PdfReader(file);
                var output = new MemoryStream();
                var document = new iTextSharp.text.Document(reader.GetPageSize(1), 0, 0, 0, 0);
                var writer = PdfWriter.GetInstance(document, output);
                document.Open();
                for (int pageNo = 1; pageNo <= reader.NumberOfPages; pageNo++)
                {
                    var pageSize = reader.GetPageSize(pageNo);
                    document.SetPageSize(pageSize);
                    document.NewPage();

                    // The top left corner moves by the offset; the page grows to the right and
                    // downwards.
                    float scaleX = (pageSize.Width + sizeOffset.Width) / pageSize.Width;
                    float scaleY = (pageSize.Height + sizeOffset.Height) / pageSize.Height;
                    float moveY = pageSize.Height - offset.Y - pageSize.Height * scaleY;
                    writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, pageNo), scaleX, 0, 0, scaleY, offset.X, moveY);
                }
                document.Close();
                Printer.Print(output.ToArray());
            }
        }
    }
}
