/*
 * Holds one W-2 as settable box properties and flattens it into name and value pairs for the print
 * classes. ToFieldData builds the list through three helpers. Text turns null into an empty
 * string, Amount writes invariant two-decimal numbers, and CheckBox writes "X" or nothing. Every
 * record yields the same field names whatever it holds. Generate.ApplyDataToPage skips empty
 * values, so an unset box or a false check draws nothing.
 */
using System.Collections.Generic;
using System.Globalization;
using FireFormInterfaces;
using FireFormInterfaces.Forms2023;

namespace FireFormData.Forms2023
{
    /// <summary>
    /// A 2023 Form W-2 record, one property per box.
    /// </summary>
    public class W_2 : IW_2
    {
        // Boxes a to f.
        public string EmployeeSSN { get; set; }
        public string EmployerEIN { get; set; }
        /// <summary>
        /// A value may hold several lines separated by "\n", such as name, street and city.
        /// Generate.DrawValue draws each line separately within the box.
        /// </summary>
        public string EmployerNameAddressZip { get; set; }
        public string ControlNumber { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeAddressZip { get; set; }

        // Boxes 1 to 8, 10 and 11.
        public decimal? WagesTipsOtherCompensation { get; set; }
        public decimal? FederalIncomeTaxWithheld { get; set; }
        public decimal? SocialSecurityWages { get; set; }
        public decimal? SocialSecurityTaxWithheld { get; set; }
        public decimal? MedicareWagesAndTips { get; set; }
        public decimal? MedicareTaxWithheld { get; set; }
        public decimal? SocialSecurityTips { get; set; }
        public decimal? AllocatedTips { get; set; }
        public decimal? DependentCareBenefits { get; set; }
        public decimal? NonqualifiedPlans { get; set; }

        // Boxes 12a to 12d.
        public string Box12aCode { get; set; }
        /// <summary>
        /// Each box 12 entry is a code and amount pair, mapped to the separate fields BoxNNCode#
        /// and BoxNNAmount#, so either may be empty without the other.
        /// </summary>
        public decimal? Box12aAmount { get; set; }
        public string Box12bCode { get; set; }
        public decimal? Box12bAmount { get; set; }
        public string Box12cCode { get; set; }
        public decimal? Box12cAmount { get; set; }
        public string Box12dCode { get; set; }
        public decimal? Box12dAmount { get; set; }

        // Box 13.
        public bool StatutoryEmployee { get; set; }
        /// <summary>
        /// These three checks are independent booleans, each becoming its own "X" field.
        /// </summary>
        public bool RetirementPlan { get; set; }
        public bool ThirdPartySickPay { get; set; }

        // Boxes 14 to 20.
        public string Other { get; set; }
        public string State { get; set; }
        public string EmployerStateId { get; set; }
        public decimal? StateWagesTipsEtc { get; set; }
        public decimal? StateIncomeTax { get; set; }
        public decimal? LocalWagesTipsEtc { get; set; }
        public decimal? LocalIncomeTax { get; set; }
        public string LocalityName { get; set; }

        /// <summary>
        /// One field per box value, named for its box and ending in "#" so that the print classes
        /// can append the slot number.
        /// </summary>
        public List<FieldData> ToFieldData()
        {
            // The list follows box order. Empty values are kept in it, so a caller can look up any
            // box by name. The tests rely on this, and on every name ending in "#".
            return new List<FieldData>
            {
                Text("BoxA#", EmployeeSSN),
                Text("BoxB#", EmployerEIN),
                Text("BoxC#", EmployerNameAddressZip),
                Text("BoxD#", ControlNumber),
                Text("BoxE#", EmployeeName),
                Text("BoxF#", EmployeeAddressZip),
                Amount("Box1#", WagesTipsOtherCompensation),
                Amount("Box2#", FederalIncomeTaxWithheld),
                Amount("Box3#", SocialSecurityWages),
                Amount("Box4#", SocialSecurityTaxWithheld),
                Amount("Box5#", MedicareWagesAndTips),
                Amount("Box6#", MedicareTaxWithheld),
                Amount("Box7#", SocialSecurityTips),
                Amount("Box8#", AllocatedTips),
                Amount("Box10#", DependentCareBenefits),
                Amount("Box11#", NonqualifiedPlans),
                Text("Box12aCode#", Box12aCode),
                Amount("Box12aAmount#", Box12aAmount),
                Text("Box12bCode#", Box12bCode),
                Amount("Box12bAmount#", Box12bAmount),
                Text("Box12cCode#", Box12cCode),
                Amount("Box12cAmount#", Box12cAmount),
                Text("Box12dCode#", Box12dCode),
                Amount("Box12dAmount#", Box12dAmount),
                CheckBox("Box13Statutory#", StatutoryEmployee),
                CheckBox("Box13Retirement#", RetirementPlan),
                CheckBox("Box13SickPay#", ThirdPartySickPay),
                Text("Box14#", Other),
                Text("Box15State#", State),
                Text("Box15StateId#", EmployerStateId),
                Amount("Box16#", StateWagesTipsEtc),
                Amount("Box17#", StateIncomeTax),
                Amount("Box18#", LocalWagesTipsEtc),
                Amount("Box19#", LocalIncomeTax),
                Text("Box20#", LocalityName)
            };
        }

        /// <summary>
        /// The null coalescing gives consumers a non-null Value. Generate's IsNullOrEmpty check
        /// then treats unset and blank alike.
        /// </summary>
        private static FieldData Text(string name, string value)
        {
            return new FieldData { Name = name, Value = value ?? "" };
        }

        private static FieldData Amount(string name, decimal? value)
        {
            // A fixed "0.00" pattern with the invariant culture gives a dot separator and no
            // grouping whatever the current culture, so 1234.5 becomes "1234.50" even under de-DE.
            // A null amount passes null to Text and ends as "".
            return Text(name, value?.ToString("0.00", CultureInfo.InvariantCulture));
        }

        private static FieldData CheckBox(string name, bool value)
        {
            // A false check becomes an empty value rather than a blank mark, so nothing at all is
            // drawn for it.
            return Text(name, value ? "X" : "");
        }
    }
}
