/*
 * Test helpers shared by the print and PDF tests. They supply each print class with a form kind
 * and forms per page, and build numbered W-2 records whose texts embed their number. Shown lists
 * the texts each record should display per field. Texts pulls positioned strings out of raw page
 * content. AssertPlaced and IsDrawnIn check that each text lies inside the rectangle of the
 * template's field for the expected slot, using the template loaded from the print class's
 * embedded resource.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FireFormData.Forms2023;
using FireFormInterfaces;
using FireFormPDF.Forms2023;
using iTextSharp.text.pdf;
using Xunit;

namespace FireFormPDF.Tests
{
    /// <summary>
    /// Test records, the eight print classes, and a reader for the values drawn on a page.
    /// </summary>
    internal static class Forms
    {
        /// <summary>
        /// Each print class with the FormKind that puts different records into its slots and its
        /// forms per page (0 on the backers).
        /// </summary>
        public static TheoryData<Type, PrintParameters.FormKindEnum, int> All => new TheoryData<Type, PrintParameters.FormKindEnum, int>
        {
            { typeof(PrintW2_Copy2_2023_FrVwng), PrintParameters.FormKindEnum.SameRecipientPerPage, 1 },
            { typeof(Print_5202_LW2B_W2_2023_FrVwng), PrintParameters.FormKindEnum.SameRecipientPerPage, 1 },
            { typeof(Print_5203_LW2C_W2_2023_FrVwing), PrintParameters.FormKindEnum.SameRecipientPerPage, 1 },
            { typeof(Print_5218_L4DN_W2_2023_Output), PrintParameters.FormKindEnum.SameRecipientPerPage, 4 },
            { typeof(Print_5204_LW2D1_2023_FrVwing), PrintParameters.FormKindEnum.OriginalForm, 1 },
            { typeof(Print_5205_L4UP_W2_2023_OUTPUT), PrintParameters.FormKindEnum.OriginalForm, 4 },
            { typeof(Print_5202_LW2B_W2_2023_Backer), PrintParameters.FormKindEnum.OriginalForm, 0 },
            { typeof(Print_5203_LW2C_W2_2023_Backer), PrintParameters.FormKindEnum.OriginalForm, 0 },
        };

        /// <summary>
        /// Record n embeds n in its texts so pages can be told apart. Odd records set the
        /// retirement check and even records the statutory one. The expected texts in Shown assume
        /// n from 1 to 9: n = 2 gives wages 50002.5, shown as "50002.50", and zip "62702".
        /// </summary>
        public static List<object> Records(int count)
        {
            return Enumerable.Range(1, count).Select(n => (object)new W_2
            {
                EmployeeSSN = $"{n}11-22-3333",
                EmployerNameAddressZip = $"Employer {n}\n{n}00 Main St\nSpringfield IL 6270{n}",
                WagesTipsOtherCompensation = 50000.5m + n,
                RetirementPlan = n % 2 == 1,
                StatutoryEmployee = n % 2 == 0
            }).ToList();
        }

        /// <summary>
        /// The texts that record n shows, by the field (without slot number) that shows them.
        /// </summary>
        public static (string Field, string Text)[] Shown(int n)
        {
            // BoxC# appears three times because DrawValue draws each line of the multi-line value
            // as its own text. The first entry, the SSN, is used elsewhere as the marker
            // identifying a record.
            return new[]
            {
                ("BoxA#", $"{n}11-22-3333"),
                ("BoxC#", $"Employer {n}"),
                ("BoxC#", $"{n}00 Main St"),
                ("BoxC#", $"Springfield IL 6270{n}"),
                ("Box1#", $"5000{n}.50"),
                (n % 2 == 1 ? "Box13Retirement#" : "Box13Statutory#", "X")
            };
        }

        public static IPrint Create(Type printClass)
        {
            // The print class needs a public parameterless constructor for
            // Activator.CreateInstance.
            return (IPrint)Activator.CreateInstance(printClass);
        }

        public static PdfReader Template(Type printClass)
        {
            // Each print class must expose a public static RESOURCE_NAME naming its template as an
            // embedded resource of Generate's assembly; the same template supplies the field
            // rectangles checked below.
            var resourceName = (string)printClass.GetField("RESOURCE_NAME").GetValue(null);
            return new PdfReader(typeof(Generate).Assembly.GetManifestResourceStream(resourceName));
        }

        public static string Content(PdfReader pdf, int page)
        {
            // Latin-1 maps each content byte to one character, so the regex sees the operators and
            // strings unchanged.
            return Encoding.Latin1.GetString(pdf.GetPageContent(page));
        }

        /// <summary>
        /// The texts drawn by a page's content, with their positions.
        /// </summary>
        public static List<(float X, float Y, string Text)> Texts(string content)
        {
            // The pattern matches the "1 0 0 1 x y Tm" and "(text)Tj" pairs that DrawValue writes
            // through SetTextMatrix and ShowText. The rotated draft mark uses another matrix and
            // is not matched.
            return Regex.Matches(content, @"1 0 0 1 (\S+) (\S+) Tm\s*\((.*?)\)Tj")
                .Select(m => (float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), m.Groups[3].Value))
                .ToList();
        }

        /// <summary>
        /// Asserts that the pages, given by their contents, show each record on its page and in
        /// its slot, and nothing on the backers.
        /// </summary>
        public static void AssertPlaced(List<string> pages, Type printClass, int recordCount, int formsPerPage)
        {
            // Backers get one page per record with no data drawn.
            if (formsPerPage == 0)
            {
                Assert.Equal(recordCount, pages.Count);
                Assert.Empty(pages.SelectMany(Texts));
                return;
            }
            // This is a ceiling division: 6 records at 4 per page give (6 + 3) / 4 = 2 pages.
            Assert.Equal((recordCount + formsPerPage - 1) / formsPerPage, pages.Count);
            var template = Template(printClass);
            for (int n = 1; n <= recordCount; n++)
            {
                int page = (n - 1) / formsPerPage;
                // Record n = 6 at 4 per page lands on page index 1, slot 2, so its fields are
                // checked as "BoxA#2" and so on.
                int slot = (n - 1) % formsPerPage + 1;
                foreach (var (field, text) in Shown(n))
                {
                    Assert.True(IsDrawnIn(pages[page], template, field + slot, text), $"{text} in {field}{slot} on page {page + 1}");
                }
                for (int otherPage = 0; otherPage < pages.Count; otherPage++)
                {
                    // The SSN must appear on its own page and on no other, which catches a record
                    // repeated or put on the wrong page.
                    Assert.Equal(otherPage == page, Texts(pages[otherPage]).Any(t => t.Text == Shown(n)[0].Text));
                }
            }
        }

        public static bool IsDrawnIn(string content, PdfReader template, string field, string text)
        {
            var box = template.AcroFields.GetFieldPositions(field);
            // Only the first rectangle returned for the field is checked. The text origin, box
            // left plus 2 and a baseline inside the box, must fall within it.
            return Texts(content).Any(t => t.Text == text && t.X >= box[1] && t.X <= box[3] && t.Y >= box[2] && t.Y <= box[4]);
        }
    }
}
