using System.Collections.Generic;
using System.IO;

namespace FireFormInterfaces
{
    /// <summary>
    /// A print class: fills form records into its template and either returns the PDF or sends
    /// the pages to the printer. Objects that are not records of its form are ignored.
    /// </summary>
    public interface IPrint
    {
        Stream PrintToPDF(List<object> forms, PrintParameters parameters);

        void Print(List<object> forms, PrintParameters parameters);
    }
}
