/*
 * Reads print parameters and W-2 records from the JSON file named by the first argument. It picks
 * the 2023 W-2 print class whose Print name equals the second argument and prints the records with
 * it. With a third argument the PDF that PrintToPDF returns is copied into that file; without one
 * the records go to the printer through Print. A missing or unknown form name prints the usage and
 * the available names and returns 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using FireFormData.Forms2023;
using FireFormInterfaces;

namespace FireFormPDF.Example
{
    /// <summary>
    /// The host's part: reads print parameters and W-2 records from a JSON file, finds the 2023
    /// W-2 print class with the given form name and prints to a PDF file or to the printer.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// The JSON must use these property names as written, since System.Text.Json matches names
        /// case-sensitively by default; a key that is left out keeps the empty default.
        /// </summary>
        public class Input
        {
            public PrintParameters Parameters { get; set; } = new PrintParameters();

            public List<W_2> Records { get; set; } = new List<W_2>();
        }

        public static int Main(string[] args)
        {
            // Only Generate's assembly is searched, and a type missing any of the three attributes
            // drops out, because the null-conditional reads yield null and fail the comparison.
            var printClasses = typeof(Generate).Assembly.GetTypes().Where(t =>
                t.GetCustomAttribute<FormTypeAttribute>()?.FormType == "W-2" &&
                t.GetCustomAttribute<FormYearAttribute>()?.Year == 2023 &&
                t.GetCustomAttribute<PrintAttribute>() != null).ToList();
            // With fewer than two arguments there is no name to match. SingleOrDefault returns
            // null when no class matches and throws when two classes share the name.
            var printClass = args.Length < 2 ? null : printClasses.SingleOrDefault(t => t.GetCustomAttribute<PrintAttribute>().Name == args[1]);
            if (printClass == null)
            {
                Console.Error.WriteLine("usage: <records.json> <form name> [<out.pdf>]");
                Console.Error.WriteLine("form names: " + string.Join(", ", printClasses.Select(t => t.GetCustomAttribute<PrintAttribute>().Name)));
                return 1;
            }

            // With the string enum converter, FormKind and PrintType can be written by name, for
            // example "SameRecipientPerPage".
            var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
            var input = JsonSerializer.Deserialize<Input>(File.ReadAllText(args[0]), options);
            var print = (IPrint)Activator.CreateInstance(printClass);
            // IPrint takes a List of object, so the typed records are widened here.
            var forms = input.Records.Cast<object>().ToList();

            if (args.Length > 2)
            {
                using (var pdf = print.PrintToPDF(forms, input.Parameters))
                using (var file = File.Create(args[2]))
                {
                    pdf.CopyTo(file);
                }
                Console.WriteLine("Wrote " + args[2]);
            }
            else
            {
                print.Print(forms, input.Parameters);
                Console.WriteLine("Sent to the printer");
            }
            return 0;
        }
    }
}
