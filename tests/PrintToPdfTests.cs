/*
 * Tests of IPrint.PrintToPDF and W_2.ToFieldData, reading the returned PDF's raw page content
 * through the Forms helpers. They cover slot placement for every print class and for a page
 * overflow. Other cases are the same-recipient mode, DefaultData routing by slot suffix, and the
 * draft mark and template drawing chosen by the parameters. The rest are the exception for input
 * without a W-2 and culture-independent field formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using FireFormData.Forms2023;
using FireFormInterfaces;
using FireFormPDF.Forms2023;
using iTextSharp.text.pdf;
using Xunit;

namespace FireFormPDF.Tests
{
    public class PrintToPdfTests
    {
        [Theory]
        [MemberData(nameof(Forms.All), MemberType = typeof(Forms))]
        public void PrintToPDF_PutsEachRecordOnItsPageInItsSlot(Type printClass, PrintParameters.FormKindEnum differentRecipients, int formsPerPage)
        {
            var parameters = new PrintParameters { FormKind = differentRecipients };
            // PdfReader reads the returned stream, and each page's raw content is then searched
            // for drawn texts.
            var pdf = new PdfReader(Forms.Create(printClass).PrintToPDF(Forms.Records(2), parameters));

            var pages = Enumerable.Range(1, pdf.NumberOfPages).Select(page => Forms.Content(pdf, page)).ToList();
            Forms.AssertPlaced(pages, printClass, 2, formsPerPage);
        }

        [Fact]
        public void FourPerPage_SixRecordsFillSlotsOneToFourThenOneAndTwo()
        {
            var parameters = new PrintParameters { FormKind = PrintParameters.FormKindEnum.SameRecipientPerPage };
            // Six records at four per page fill slots 1 to 4 on page 1 and slots 1 and 2 on page
            // 2; AssertPlaced checks both pages and that no record repeats.
            var pdf = new PdfReader(new Print_5218_L4DN_W2_2023_Output().PrintToPDF(Forms.Records(6), parameters));

            var pages = Enumerable.Range(1, pdf.NumberOfPages).Select(page => Forms.Content(pdf, page)).ToList();
            Forms.AssertPlaced(pages, typeof(Print_5218_L4DN_W2_2023_Output), 6, 4);
        }

        [Fact]
        public void SameRecipientMode_GivesEachRecordAPageWithFourLikeSlots()
        {
            var parameters = new PrintParameters { FormKind = PrintParameters.FormKindEnum.SameRecipientPerPage };
            // In this mode 5205 gives each record its own page and repeats it in all four slots,
            // unlike the OriginalForm case in Forms.All. Two records therefore give two pages.
            var pdf = new PdfReader(new Print_5205_L4UP_W2_2023_OUTPUT().PrintToPDF(Forms.Records(2), parameters));
            var template = Forms.Template(typeof(Print_5205_L4UP_W2_2023_OUTPUT));

            Assert.Equal(2, pdf.NumberOfPages);
            for (int n = 1; n <= 2; n++)
            {
                for (int slot = 1; slot <= 4; slot++)
                {
                    Assert.True(Forms.IsDrawnIn(Forms.Content(pdf, n), template, "BoxA#" + slot, Forms.Shown(n)[0].Text));
                }
            }
        }

        [Fact]
        public void DefaultData_GoesToTheFilledSlotItsNameEndsWith()
        {
            var parameters = new PrintParameters { FormKind = PrintParameters.FormKindEnum.OriginalForm };
            parameters.DefaultData.Add(new FieldData { Name = "BoxD#2", Value = "CONTROL-2" });
            parameters.DefaultData.Add(new FieldData { Name = "BoxD#3", Value = "CONTROL-3" });
            // Two records fill slots 1 and 2 of the single page. BoxD#2 is drawn in the filled
            // slot 2, while BoxD#3 names unfilled slot 3 and must not appear.
            var pdf = new PdfReader(new Print_5205_L4UP_W2_2023_OUTPUT().PrintToPDF(Forms.Records(2), parameters));

            Assert.True(Forms.IsDrawnIn(Forms.Content(pdf, 1), Forms.Template(typeof(Print_5205_L4UP_W2_2023_OUTPUT)), "BoxD#2", "CONTROL-2"));
            Assert.DoesNotContain(Forms.Texts(Forms.Content(pdf, 1)), t => t.Text == "CONTROL-3");
        }

        [Theory]
        [InlineData(true, PrintParameters.PrintTypeEnum.Completed)]
        [InlineData(false, PrintParameters.PrintTypeEnum.Copy)]
        public void DraftMarkAndTemplatePage_FollowTheParameters(bool isDraft, PrintParameters.PrintTypeEnum printType)
        {
            var parameters = new PrintParameters { IsDraft = isDraft, PrintType = printType };
            var pdf = new PdfReader(new PrintW2_Copy2_2023_FrVwng().PrintToPDF(Forms.Records(1), parameters));
            var content = Forms.Content(pdf, 1);

            // The raw content is searched here because Texts skips the rotated draft mark.
            Assert.Equal(isDraft, content.Contains("(DRAFT)Tj"));
            // Only the Completed print type draws the template page under the data.
            Assert.Equal(printType == PrintParameters.PrintTypeEnum.Completed, Regex.IsMatch(content, @"/\S+ Do\b"));
            Assert.True(Forms.IsDrawnIn(content, Forms.Template(typeof(PrintW2_Copy2_2023_FrVwng)), "BoxA#1", Forms.Shown(1)[0].Text));
        }

        [Fact]
        public void PrintToPDF_FailsWithoutAW2()
        {
            // Assert.Throws requires the exact type Exception, so a derived exception type would
            // fail this test.
            var error = Assert.Throws<Exception>(() => new Print_5204_LW2D1_2023_FrVwing().PrintToPDF(new List<object> { "not a W-2" }, new PrintParameters()));
            Assert.Equal("No printable forms found", error.Message);
        }

        [Fact]
        public void ToFieldData_WritesAmountsInvariantlyChecksAsXAndUnsetAsEmpty()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as decimal separator, so culture-dependent formatting would give
            // "1234,50" instead of "1234.50".
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var fields = new W_2 { WagesTipsOtherCompensation = 1234.5m, RetirementPlan = true }.ToFieldData();

                Assert.All(fields, f => Assert.EndsWith("#", f.Name));
                Assert.Equal("1234.50", fields.Single(f => f.Name == "Box1#").Value);
                Assert.Equal("X", fields.Single(f => f.Name == "Box13Retirement#").Value);
                Assert.Equal("", fields.Single(f => f.Name == "Box13Statutory#").Value);
                // An unset amount and an unset string both come out as "", not null.
                Assert.Equal("", fields.Single(f => f.Name == "Box2#").Value);
                Assert.Equal("", fields.Single(f => f.Name == "BoxA#").Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
