/*
 * Fills pages of an embedded PDF template with W-2 records and either returns the result as an
 * in-memory PDF stream or sends it to a printer. PrintToPDF and Print share the same first steps:
 * ExtractOperableItems keeps the W-2 objects, each one becomes a field list, and FillFormsData
 * groups those lists into pages. A Generate instance then fills the template one page at a time.
 * The two methods differ only at the end: PrintToPDF saves through a temporary file, while Print
 * saves to files that it hands to Render.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FireFormInterfaces;
using FireFormInterfaces.Forms2023;

namespace FireFormPDF.Forms2023
{
    [FormType("W-2")]
    [FormYear(2023)]
    [Print("W2_Copy2-2023-FrVwng.pdf")] 
    public class PrintW2_Copy2_2023_FrVwng : IPrint
    {
        /// <summary>
        /// Name of the manifest resource that holds the blank template. GetManifestResourceStream
        /// returns null if no resource with this name is embedded in the executing assembly.
        /// </summary>
        public const string RESOURCE_NAME = "188ab04c-0fc0-4d39-bfa6-8f11010273ba";
        /// <summary>
        /// Number of form slots on one template page. With 1, every page carries a single form and
        /// every "#" field gets the suffix 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        public List<IW_2> ExtractOperableItems(List<Object> objects)
        {
            Type typeToExtract = typeof(IW_2);

            // Keeps, in input order, the elements whose runtime type is assignable to IW_2. A null
            // element makes q.GetType() throw.
            return objects.Where(q => typeToExtract.IsAssignableFrom(q.GetType())).Select(q => (IW_2)q).ToList();
        }

        public Stream PrintToPDF(List<Object> forms, PrintParameters parameters)
        {
            var operableItems = ExtractOperableItems(forms);
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }
            List<List<FieldData>> dataToPrint = new List<List<FieldData>>();

            foreach (var item in operableItems)
            {
                // The cast targets the concrete data class, so each item must be that class. For
                // any other IW_2 implementation, "as" gives null.
                var form = item as FireFormData.Forms2023.W_2;
                var data = form.ToFieldData();
                dataToPrint.Add(data);
            }

            // Original-form output takes the branch that gives each W-2 its own page of repeated
            // slots. Any other kind packs consecutive W-2s onto shared pages.
            var formsData = FillFormsData(dataToPrint, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OriginalForm, parameters.DefaultData);
            var currentAssembly = Assembly.GetExecutingAssembly();
            Stream formStream = currentAssembly.GetManifestResourceStream(RESOURCE_NAME);


            // The last flag is true only for the Completed print type. Pages are applied in the
            // order FillFormsData returned them.
            var generator = new Generate(formStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Completed);

            foreach (var formData in formsData)
            {
                generator.ApplyDataToPage(formData);
            }
            // GetTempFileName creates an empty file, and Save writes into it. The whole file is
            // read into memory before it is deleted, so the returned stream does not depend on the
            // file. Position 0 lets callers read from the start.
            string tempFileName = Path.GetTempFileName();
            generator.Save(tempFileName);
            var stream = new MemoryStream(File.ReadAllBytes(tempFileName));
            stream.Position = 0;
            File.Delete(tempFileName);
            return stream;
        }

        public void Print(List<Object> forms, PrintParameters parameters)
        {
            var operableItems = ExtractOperableItems(forms);
            if (operableItems.Count == 0)
            {
                throw new Exception("No printable forms found");
            }
            List<List<FieldData>> dataToPrint = new List<List<FieldData>>();

            foreach (var item in operableItems)
            {
                var form = item as FireFormData.Forms2023.W_2;
                var data = form.ToFieldData();
                dataToPrint.Add(data);
            }

            var formsData = FillFormsData(dataToPrint, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.OriginalForm, parameters.DefaultData);
            var currentAssembly = Assembly.GetExecutingAssembly();
            Stream formStream = currentAssembly.GetManifestResourceStream(RESOURCE_NAME);


            var generator = new Generate(formStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Completed);


            foreach (var formData in formsData)
            {
                generator.ApplyDataToPage(formData);
            }

            // Unlike PrintToPDF, the saved files are kept and passed to Render together with the
            // pre-printed position and size offsets.
            List<String> filesToPrint = generator.SaveToFiles();
            Render renderer = new Render(filesToPrint, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
        }



        /// <summary>
        /// Builds one field list per output page. Each field is cloned so that renaming never
        /// changes the caller's lists. A name containing "#" gets the slot number appended, which
        /// places the field in that slot of the template page.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage, List<FieldData> defaultData)
        {
            List<List<FieldData>> result = new List<List<FieldData>>();
            if (sameRecipientPerPage)
            {
                // For each W-2, fills every slot of one page with copies of the same fields. With
                // FORMS_PER_PAGE at 1, that is one copy per page.
                foreach (List<FieldData> form in data)
                {
                    List<FieldData> currentForm = new List<FieldData>();

                    // Create identical forms
                    for (int formNo = 1; formNo <= numberOfFormsPerPage; formNo++)
                    {
                        foreach (var field in form)
                        {
                            var tempField = field.Clone();
                            if (tempField.Name.Contains("#"))
                            {
                                tempField.Name = tempField.Name + formNo;
                            }
                            currentForm.Add(tempField);
                        }
                        // The full default list is appended once per slot with no filtering, so
                        // with several slots the same default fields repeat.
                        if (defaultData.Count > 0)
                        {
                            currentForm.AddRange(defaultData);
                        }

                    }
                    result.Add(currentForm);
                }
            }
            else
            {
                // formNo is the slot on the current page and runs from 1 to numberOfFormsPerPage.
                int formNo = 1;
                var currentForm = new List<FieldData>();
                foreach (List<FieldData> form in data)
                {
                    foreach (var field in form)
                    {
                        var tempField = field.Clone();
                        if (tempField.Name.Contains("#"))
                        {
                            tempField.Name = tempField.Name + formNo;
                        }
                        currentForm.Add(tempField);
                    }

                    if (defaultData.Count > 0)
                    {
                        // Adds only the default fields whose names end in the current slot number.
                        // This is a plain suffix test, so slot 1 also matches names ending in 11
                        // or 21.
                        var filteredDefaultData = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        currentForm.AddRange(filteredDefaultData);
                    }

                    // Closes the page once its last slot is filled. Setting formNo to 0 lets the
                    // increment below restart the next page at slot 1. With one slot per page,
                    // each W-2 closes its own page and formNo stays at 1.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        result.Add(currentForm);
                        formNo = 0;
                        currentForm = new List<FieldData>();
                    }

                    formNo++;
                }

                // Keeps a partly filled last page. An empty leftover, such as the one right after
                // a page closes, is not added.
                if (currentForm.Count > 0)
                {
                    result.Add(currentForm);
                }
            }

            return result;

        }

    }

}
