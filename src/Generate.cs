using System;
using System.Collections.Generic;
using System.IO;
using FireFormInterfaces;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace FireFormPDF
{
    /// <summary>
    /// Builds pages from a PDF template whose first page is the form: each value is drawn into the
    /// rectangle of the template's AcroForm field of the same name. The pages have no fields.
    /// </summary>
    public class Generate
    {
        private const float MAX_FONT_SIZE = 9;
        private static readonly BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, false);

        private readonly PdfReader template;
        private readonly bool isDraft;
        private readonly bool drawTemplate;

        // Each page is kept as a PDF of its own.
        private readonly List<byte[]> pages = new List<byte[]>();

        /// <summary>
        /// When drawTemplate is false only the data is drawn, for printing onto pre-printed forms.
        /// </summary>
        public Generate(Stream template, bool isDraft, bool drawTemplate)
        {
            this.template = new PdfReader(template);
            this.isDraft = isDraft;
            this.drawTemplate = drawTemplate;
        }

        /// <summary>
        /// Adds a page with the given values. Names the template lacks and empty values are
        /// skipped.
        /// </summary>
        public void ApplyDataToPage(List<FieldData> data)
        {
            var pageSize = template.GetPageSize(1);
            var document = new Document(pageSize, 0, 0, 0, 0);
            var output = new MemoryStream();
            var writer = PdfWriter.GetInstance(document, output);
            document.Open();
            // A page with nothing drawn, such as a backer without its template, is still a page.
            writer.PageEmpty = false;
            var content = writer.DirectContent;

            if (isDraft)
            {
                content.BeginText();
                content.SetGrayFill(0.8f);
                content.SetFontAndSize(font, 120);
                content.ShowTextAligned(Element.ALIGN_CENTER, "DRAFT", pageSize.Width / 2, pageSize.Height / 2, 45);
                content.SetGrayFill(0);
                content.EndText();
            }

            if (drawTemplate)
            {
                content.AddTemplate(writer.GetImportedPage(template, 1), 0, 0);
            }

            foreach (var field in data)
            {
                // Page number, then left, bottom, right and top of the field's rectangle.
                var position = template.AcroFields.GetFieldPositions(field.Name);
                if (position == null || string.IsNullOrEmpty(field.Value))
                {
                    continue;
                }
                DrawValue(content, field.Value, new Rectangle(position[1], position[2], position[3], position[4]));
            }

            document.Close();
            pages.Add(output.ToArray());
        }

        /// <summary>
        /// Writes all pages added so far, in order, as one PDF.
        /// </summary>
        public void Save(string path)
        {
            using (var output = new FileStream(path, FileMode.Create))
            {
                var document = new Document();
                var copy = new PdfCopy(document, output);
                document.Open();
                foreach (var page in pages)
                {
                    copy.AddPage(copy.GetImportedPage(new PdfReader(page), 1));
                }
                document.Close();
            }
        }

        /// <summary>
        /// Writes each page as a PDF of its own in the temp folder and returns the paths in page
        /// order.
        /// </summary>
        public List<string> SaveToFiles()
        {
            var paths = new List<string>();
            foreach (var page in pages)
            {
                var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
                File.WriteAllBytes(path, page);
                paths.Add(path);
            }
            return paths;
        }

        /// <summary>
        /// Draws the value line by line, left-aligned and centred vertically in the box, with the
        /// font made smaller where the lines would not fit.
        /// </summary>
        private static void DrawValue(PdfContentByte content, string value, Rectangle box)
        {
            var lines = value.Replace("\r", "").Split('\n');
            var fontSize = Math.Min(MAX_FONT_SIZE, (box.Height - 2) / lines.Length);
            foreach (var line in lines)
            {
                var width = font.GetWidthPoint(line, 1);
                if (width > 0)
                {
                    fontSize = Math.Min(fontSize, (box.Width - 4) / width);
                }
            }

            var baseline = box.Top - (box.Height - fontSize * lines.Length) / 2;
            content.BeginText();
            content.SetFontAndSize(font, fontSize);
            foreach (var line in lines)
            {
                baseline -= fontSize;
                content.SetTextMatrix(box.Left + 2, baseline + fontSize * 0.2f);
                content.ShowText(line);
            }
            content.EndText();
        }
    }
}
