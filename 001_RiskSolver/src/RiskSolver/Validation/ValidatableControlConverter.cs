/*
 * Type converter that limits the controls offered as a reference value to text boxes, list boxes,
 * combo boxes and user controls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RiskSolver.Validation
{
    internal class ValidatableControlConverter : ReferenceConverter
    {
        public ValidatableControlConverter(Type type)
            : base(type)
        {
        }

        protected override bool IsValueAllowed(ITypeDescriptorContext context, object value)
        {
            return (value is TextBox
                || value is ListBox
                || value is ComboBox
                || value is UserControl);
        }
    }
}
