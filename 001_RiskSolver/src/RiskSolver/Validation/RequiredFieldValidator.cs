/*
 * Validator that passes only when the bound control's text, trimmed, differs from the trimmed
 * InitialValue. A null InitialValue counts as empty, so by default any non-blank text is valid.
 * Example: with InitialValue " Select ", a control showing "Select" fails while "Red" passes, so a
 * control still showing a prompt can be treated as not filled in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace RiskSolver.Validation
{
    [ToolboxBitmap(typeof(RequiredFieldValidator), "RequiredFieldValidator.ico")]
    internal class RequiredFieldValidator : ValidatorBase
    {
        private string _initialValue;

        [Category("Behavior")]
        [DefaultValue(null)]
        [Description("Sets or returns the base value for the validator. The default value is null.")]
        public string InitialValue
        {
            get
            {
                return _initialValue;
            }
            set
            {
                _initialValue = value;
            }
        }

        protected override bool EvaluateIsValid()
        {
            string controlValueToValidate = ControlToValidate.Text.Trim();
            string initVal;
            if (_initialValue == null)
                initVal = "";
            else
                initVal = _initialValue.Trim();

            return (controlValueToValidate != initVal);
        }
    }
}
