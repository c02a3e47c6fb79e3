/*
 * Fills an embedded PDF template with W-2 data and either returns the result as a stream or sends
 * it to a printer. Both entry points share one path: ExtractOperableItems keeps the IW_2 inputs,
 * each is turned into a field list, FillFormsData groups those lists into page lists, and a
 * Generate built over the template applies one page list per page. PrintToPDF then saves through a
 * temporary file into memory, while Print saves to files and passes the paths to Render.
 * RESOURCE_NAME and FORMS_PER_PAGE are the only template-specific settings read.
 */
using FireFormInterfaces;
using FireFormInterfaces.Forms2023;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FireFormPDF.Forms2023
{
    [FormType("W-2")]
    [FormYear(2023)]
    [Print("5202_LW2B-W2-2023-Backer.pdf")]
    public class Print_5202_LW2B_W2_2023_Backer : IPrint
    {

        /// <summary>
        /// Manifest resource name loaded with GetManifestResourceStream by both entry points; it
        /// must match the embedded resource exactly.
        /// </summary>
        public const string RESOURCE_NAME = "fde543a8-7adc-4cd5-b24f-6a1e46972bf5";
        /// <summary>
        /// Slots per page for FillFormsData. At 0 in mixed mode, formNo 1 is already at least 0, so
        /// every form closes its own page.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        /// <summary>
        /// Keeps items whose runtime type implements IW_2, in input order; any other item is
        /// dropped without error.
        /// </summary>
        public List<IW_2> ExtractOperableItems(List<object> objects)
        {
            var typeToExtract = typeof(IW_2);

            return objects.Where(q => typeToExtract.IsAssignableFrom(q.GetType())).Select(q => (IW_2)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            // Since non-IW_2 items are dropped, an input with none left ends in the exception
            // below rather than an empty document.
            var validObjects = ExtractOperableItems(forms);

            if (validObjects.Count == 0)
            {
                throw new System.Exception("No printable forms found");
            }

            var data = new List<List<FieldData>>();
            foreach (IW_2 form in validObjects)
            {
                // Each item must be the concrete FireFormData.Forms2023.W_2, because the as-cast
                // gives null for any other IW_2 and ToFieldData is called on its result.
                FireFormData.Forms2023.W_2 w2 = form as FireFormData.Forms2023.W_2;
                var formData = w2.ToFieldData();

                data.Add(formData);
            }

            var filledData = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage, parameters.DefaultData);

            var assembly = Assembly.GetExecutingAssembly();
            var templateResource = assembly.GetManifestResourceStream(RESOURCE_NAME);

            // IsDraft and whether PrintType is Copy are fixed here for every page of this run.
            var generate = new Generate(templateResource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Copy);

            foreach (var pageData in filledData)
            {
                generate.ApplyDataToPage(pageData);
            }

            // Generate writes to a path, so output goes through a temporary file that is read
            // fully into memory and deleted before the stream is returned.
            string path = Path.GetTempFileName();

            generate.Save(path);

            MemoryStream memory = new MemoryStream(File.ReadAllBytes(path));
            memory.Position = 0;
            File.Delete(path);

            return memory;
        }

        /// <summary>
        /// Prepares pages exactly as PrintToPDF, then saves them as files and prints them through
        /// Render with the pre-printed offsets.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            var validObjects = ExtractOperableItems(forms);

            if (validObjects.Count == 0)
            {
                throw new System.Exception("No printable forms found");
            }

            var data = new List<List<FieldData>>();
            foreach (IW_2 form in validObjects)
            {
                FireFormData.Forms2023.W_2 w2 = form as FireFormData.Forms2023.W_2;
                var formData = w2.ToFieldData();

                data.Add(formData);
            }

            var filledData = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage, parameters.DefaultData);

            var assembly = Assembly.GetExecutingAssembly();
            var templateResource = assembly.GetManifestResourceStream(RESOURCE_NAME);

            var generate = new Generate(templateResource, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Copy);

            foreach (var pageData in filledData)
            {
                generate.ApplyDataToPage(pageData);
            }

            var outPaths = generate.SaveToFiles();

            var render = new Render(outPaths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }


        /// <summary>
        /// Turns per-form field lists into per-page lists. Names containing '#' get the form's slot
        /// number appended, so one template name maps to a separate field per slot; other names
        /// stay unchanged.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage, List<FieldData> defaultData)
        {
            var result = new List<List<FieldData>>();

            // Same-recipient mode: each form gets its own page, repeated once per slot. With 0
            // slots here the copy loop does not run.
            if (sameRecipientPerPage)
            {
                foreach (var formData in data)
                {
                    var pageData = new List<FieldData>();

                    for (int formNo = 1; formNo <= numberOfFormsPerPage; formNo++)
                    {
                        foreach (var fieldData in formData)
                        {
                            // Cloning keeps the renaming from altering the caller's field list,
                            // which is reused for every copy.
                            var newFieldData = fieldData.Clone();

                            if (newFieldData.Name.Contains("#"))
                            {
                                newFieldData.Name += formNo;
                            }

                            pageData.Add(newFieldData);
                        }

                        //дефолтные данные общие для страницы 
                        if (defaultData.Count > 0)
                        {
                            // Defaults are added whole after every copy, as the same instances and
                            // without renaming.
                            pageData.AddRange(defaultData);
                        }
                    }
                    result.Add(pageData);
                }
            }
            else
            {
                var formNo = 1;
                var pageData = new List<FieldData>();

                foreach (var formData in data)
                {
                    foreach (var fieldData in formData)
                    {
                        var newFieldData = fieldData.Clone();

                        if (newFieldData.Name.Contains("#"))
                        {
                            newFieldData.Name += formNo;
                        }

                        pageData.Add(newFieldData);
                    }

                    //дефолтные данные общие для страницы 
                    if (defaultData.Count > 0)
                    {
                        // Only defaults whose name ends with the current slot number are added, so
                        // each default lands in its own slot.
                        var filteredData = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        pageData.AddRange(filteredData);
                    }

                    // Resetting to 0 lets the increment below start the next page at slot 1.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        result.Add(pageData);
                        formNo = 0;
                        pageData = new List<FieldData>();
                    }

                    formNo++;
                }

                // Keeps a last, partly filled page; if the final form closed a page, pageData is
                // empty and nothing is added.
                if (pageData.Count > 0)
                {
                    result.Add(pageData);
                }
            }

            return result;
        }
    }
}
