/*
 * Validator that passes when the bound control's text, read as Type, lies between MinimumValue and
 * MaximumValue, both bounds included. Blank text passes, so a RequiredFieldValidator on the same
 * control decides whether an entry is needed at all; text that cannot be read as Type fails. The
 * bounds are written in the designer, so they are read in the invariant culture, while the
 * control's text is what the user typed and is read in the current culture. Example: Type Double
 * with bounds "0.0" and "1.0" accepts "0", "0.05" and "1" and refuses "1.5", "-0.1" and "abc".
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace RiskSolver.Validation
{
    internal class RangeValidator : ValidatorBase
    {
        private ValidationDataType _type = ValidationDataType.String;
        private string _minimumValue = "";
        private string _maximumValue = "";

        [Category("Behavior")]
        [DefaultValue(ValidationDataType.String)]
        [Description("Sets or returns the data type the value and bounds are compared as.")]
        public ValidationDataType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        [Category("Behavior")]
        [DefaultValue("")]
        [Description("Sets or returns the lowest valid value.")]
        public string MinimumValue
        {
            get
            {
                return _minimumValue;
            }
            set
            {
                _minimumValue = value ?? "";
            }
        }

        [Category("Behavior")]
        [DefaultValue("")]
        [Description("Sets or returns the highest valid value.")]
        public string MaximumValue
        {
            get
            {
                return _maximumValue;
            }
            set
            {
                _maximumValue = value ?? "";
            }
        }

        protected override bool EvaluateIsValid()
        {
            string strValue = ControlToValidate.Text.Trim();
            if (strValue == "")
                return true;

            IComparable value = Parse(strValue, CultureInfo.CurrentCulture);
            if (value == null)
                return false;
            // A bound left empty does not limit that side.
            if (_minimumValue.Trim() != "" && value.CompareTo(Parse(_minimumValue.Trim(), CultureInfo.InvariantCulture)) < 0)
                return false;
            if (_maximumValue.Trim() != "" && value.CompareTo(Parse(_maximumValue.Trim(), CultureInfo.InvariantCulture)) > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Reads the text as Type, or returns null when it is not a value of that type.
        /// </summary>
        private IComparable Parse(string strValue, CultureInfo culture)
        {
            switch (_type)
            {
                case ValidationDataType.Integer:
                    int i;
                    return int.TryParse(strValue, NumberStyles.Integer, culture, out i) ? (IComparable)i : null;
                case ValidationDataType.Double:
                    double d;
                    return double.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, culture, out d) ? (IComparable)d : null;
                case ValidationDataType.Currency:
                    decimal m;
                    return decimal.TryParse(strValue, NumberStyles.Currency, culture, out m) ? (IComparable)m : null;
                case ValidationDataType.Date:
                    DateTime t;
                    return DateTime.TryParse(strValue, culture, DateTimeStyles.None, out t) ? (IComparable)t : null;
                default:
                    return strValue;
            }
        }
    }
}
