/*
 * Defines a grid column whose cells come from a DistParamNameCell template, and whose read-only
 * state is worked out again on every read from the parser in the owning grid's Tag.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using System.Reflection;

using RiskSolver;
using RiskSolver.RSE;
using RiskSolver.SimModel;


namespace RiskSolver.UI
{
    /// <summary>
    /// A column for that holds DistParamsCombos.
    /// </summary>
    class DistParamNameColumn : DataGridViewColumn
    {
        public DistParamNameColumn()
            : base(new DistParamNameCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            // A null template reaches the base setter unchecked; any other value must be of a type
            // that ucDistParamsComboCell is assignable to, or an InvalidCastException is thrown.
            set
            {
                // Ensure that the cell used for the template is a DistParamsComboCell.
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(ucDistParamsComboCell)))
                {
                    throw new InvalidCastException("Must be a DistParamsCombo cell");
                }
                base.CellTemplate = value;
            }
        }

        public override bool ReadOnly
        {
            get
            {
                // Tag must hold a DistributionParser for this cast, and the property object is
                // disposed after each read.
                using (DistributionProperty dp = ((DistributionParser)DataGridView.Tag).CreateDistributionProperty())
                {
                    return dp.DistType == Distribution_Type.None || dp.AltFcnName == "";
                }
            }
            // Assigned values are ignored, so the getter alone decides.
            set
            {
            }
        }
    }
}
