/*
 * Validator whose rule is supplied by the form. Each evaluation creates new arguments that start
 * as invalid and carry the bound control, raises Validating with them, and returns whatever Valid
 * holds afterwards. With no handler attached the result is always false. When several handlers are
 * attached they run in turn on the same arguments, so the last one to set Valid decides.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace RiskSolver.Validation
{
    [ToolboxBitmap(typeof(CustomValidator), "CustomValidator.ico")]
    [DefaultEvent("Validating")]
    internal class CustomValidator :
       ValidatorBase
    {
        /// <summary>
        /// Mutable arguments let a handler report its verdict back through Valid; EvaluateIsValid
        /// reads only Valid, so changing ControlToValidate here does not change the result.
        /// </summary>
        internal class ValidatingCancelEventArgs
        {
            bool _valid;
            Control _controlToValidate;

            public ValidatingCancelEventArgs(bool valid,
                Control controlToValidate)
            {
                _valid = valid;
                _controlToValidate = controlToValidate;
            }

            public bool Valid
            {
                get { return _valid; }
                set { _valid = value; }
            }

            public Control ControlToValidate
            {
                get { return _controlToValidate; }
                set { _controlToValidate = value; }
            }
        }

        // Represents the method that handles Validating events.
        internal delegate void ValidatingEventHandler(object sender,
                                                      ValidatingCancelEventArgs e);

        [Category("Action")]
        [Description("Occurs when the CustomValidator validates the value " +
           "of the ControlToValidate property.")]
        public event ValidatingEventHandler Validating;

        public void OnValidating(ValidatingCancelEventArgs e)
        {
            if (Validating != null)
            {
                Validating(this, e);
            }
        }

        /// <summary>
        /// A new arguments object is created on every call, so a verdict from an earlier validation
        /// never carries over.
        /// </summary>
        protected override bool EvaluateIsValid()
        {
            ValidatingCancelEventArgs vcea =
                new ValidatingCancelEventArgs(false, ControlToValidate);
            OnValidating(vcea);
            return vcea.Valid;
        }
    }
}
