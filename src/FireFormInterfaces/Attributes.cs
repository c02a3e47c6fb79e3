using System;

namespace FireFormInterfaces
{
    /// <summary>
    /// The form a print class prints, such as "W-2".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormTypeAttribute : Attribute
    {
        public FormTypeAttribute(string formType)
        {
            FormType = formType;
        }

        public string FormType { get; }
    }

    /// <summary>
    /// The tax year of the form a print class prints.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormYearAttribute : Attribute
    {
        public FormYearAttribute(int year)
        {
            Year = year;
        }

        public int Year { get; }
    }

    /// <summary>
    /// The name of the layout a print class prints, which is the file name of its template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrintAttribute : Attribute
    {
        public PrintAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
