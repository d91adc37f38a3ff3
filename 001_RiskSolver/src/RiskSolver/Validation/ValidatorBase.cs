/*
 * Base of the form validators. A validator is a component bound to one control through
 * ControlToValidate: whenever that control raises Validating, the validator evaluates its rule
 * (EvaluateIsValid, supplied by each derived validator) and shows ErrorMessage with Icon beside
 * the control while the rule fails, clearing it once the rule passes. It never cancels the
 * control's Validating event, so focus moves on and the control's own Validated handling runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RiskSolver.Validation
{
    [ToolboxItem(false)]
    internal abstract class ValidatorBase : Component, ISupportInitialize
    {
        private Control _controlToValidate;
        private string _errorMessage = "";
        private Icon _icon;
        private bool _isValid = true;
        /// <summary>
        /// Created on the first failed or cleared validation; it draws the blinking icon with the
        /// message as its tooltip.
        /// </summary>
        private ErrorProvider _errorProvider;

        [Category("Behavior")]
        [DefaultValue(null)]
        [TypeConverter(typeof(ValidatableControlConverter))]
        [Description("Gets or sets the input control to validate.")]
        public Control ControlToValidate
        {
            get
            {
                return _controlToValidate;
            }
            set
            {
                if (_controlToValidate == value)
                    return;
                // The error shown on the old control goes with the binding.
                if (_controlToValidate != null)
                {
                    _controlToValidate.Validating -= new CancelEventHandler(ControlToValidate_Validating);
                    if (_errorProvider != null)
                        _errorProvider.SetError(_controlToValidate, "");
                }
                _controlToValidate = value;
                if (_controlToValidate != null)
                    _controlToValidate.Validating += new CancelEventHandler(ControlToValidate_Validating);
            }
        }

        [Category("Appearance")]
        [DefaultValue("")]
        [Description("Gets or sets the text shown when validation fails.")]
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value ?? "";
            }
        }

        [Category("Appearance")]
        [DefaultValue(null)]
        [Description("Gets or sets the icon shown beside the control when validation fails.")]
        public Icon Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                if (_errorProvider != null && _icon != null)
                    _errorProvider.Icon = _icon;
            }
        }

        /// <summary>
        /// Result of the last Validate; true until the first validation.
        /// </summary>
        [Browsable(false)]
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
        }

        /// <summary>
        /// Evaluates the rule against the bound control and shows or clears the error beside it.
        /// With no bound control there is nothing to check, and the result is true.
        /// </summary>
        public void Validate()
        {
            if (_controlToValidate == null)
            {
                _isValid = true;
                return;
            }
            _isValid = EvaluateIsValid();
            if (_errorProvider == null)
            {
                _errorProvider = new ErrorProvider();
                _errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
                if (_icon != null)
                    _errorProvider.Icon = _icon;
            }
            _errorProvider.SetError(_controlToValidate, _isValid ? "" : _errorMessage);
        }

        protected abstract bool EvaluateIsValid();

        private void ControlToValidate_Validating(object sender, CancelEventArgs e)
        {
            Validate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlToValidate = null;
                if (_errorProvider != null)
                {
                    _errorProvider.Dispose();
                    _errorProvider = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
