using System.Collections.Generic;
using System.Drawing;

namespace FireFormInterfaces
{
    public class PrintParameters
    {
        public enum FormKindEnum
        {
            OriginalForm,
            SameRecipientPerPage
        }

        public enum PrintTypeEnum
        {
            Completed,
            Copy
        }

        public FormKindEnum FormKind { get; set; }

        public PrintTypeEnum PrintType { get; set; }

        /// <summary>
        /// Marks every page with a large "DRAFT".
        /// </summary>
        public bool IsDraft { get; set; }

        /// <summary>
        /// Fields added to the pages beside the records' own fields.
        /// </summary>
        public List<FieldData> DefaultData { get; set; } = new List<FieldData>();

        /// <summary>
        /// How far, in points, printed pages are moved right (X) and down (Y).
        /// </summary>
        public PointF PrePrintedOffset { get; set; }

        /// <summary>
        /// Points added to the width and height of printed pages.
        /// </summary>
        public SizeF PrePrintedSizeOffset { get; set; }
    }
}
