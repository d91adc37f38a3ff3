/*
 * Provides a grid cell whose editor is a combo box listing the alternative parameter names of the
 * current distribution, plus a percentile entry. DistParamNameCell creates the editor through
 * EditType. On each edit it calls Init with the parser held in the grid's Tag, then pushes the
 * cell value into the editor. When the distribution has an alternative function, the chosen or
 * typed text becomes the new cell value, and percentile is always turned into 50%. Otherwise every
 * change is undone, and the cell keeps the value it had when editing began.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using RiskSolver.Globals;
using RiskSolver.SimModel;

namespace RiskSolver.UI
{
	internal class ucDistParamsComboCell : System.Windows.Forms.ComboBox, IDataGridViewEditingControl
	{
        /// <summary>
        /// The grid that hosts this control. The grid sets it before editing starts, and it is used
        /// to mark the cell dirty.
        /// </summary>
        private System.Windows.Forms.DataGridView _dataGridView;
		private int _rowIndex;
		private bool _valueChanged;
        /// <summary>
        /// Set by Init; it decides whether edits are allowed at all.
        /// </summary>
        private bool _bHasAltFunction;
        /// <summary>
        /// The cell value captured by Init, restored whenever edits are not allowed.
        /// </summary>
        private string _strOldValue = "";

        private System.ComponentModel.IContainer components;

        public ucDistParamsComboCell()
		{
            InitializeComponent();
        }

        #region IDataGridViewEditingControl Members

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            this.BackColor = dataGridViewCellStyle.BackColor;
        }

        public System.Windows.Forms.DataGridView EditingControlDataGridView
        {
            get { return this._dataGridView; }
            set { this._dataGridView = value;}
        }

        public object EditingControlFormattedValue
        {
            get { return Value; }
            set { this.Value = value; }
        }

        public int EditingControlRowIndex
        {
            get { return this._rowIndex; }
            set { this._rowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return this._valueChanged; }
            set { this._valueChanged = value; }
        }

        /// <summary>
        /// Tab, Return, Escape and the up and down arrows go to the grid to commit, cancel or move
        /// between cells. Every other key, including typing, stays in the combo.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Tab:
                case Keys.Return:
                case Keys.Escape:
                case Keys.Up:
                case Keys.Down:
                    return false;

                default:
                    return true;
            }
        }

        public Cursor EditingPanelCursor
        {
            get { return this.Cursor; }
        }

        /// <summary>
        /// Called when the grid commits. With an alternative function, the current text is returned
        /// after percentile becomes 50%; without one, the original value is returned, so the cell
        /// never changes.
        /// </summary>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            if (_bHasAltFunction)
            {
                if (Text == "percentile")
                    Text = "50%";

                return Text;
            }

            return _strOldValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll==true)
                    SelectAll();
            }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Needs EditingControlDataGridView already set and a current cell, because it reads
        /// CurrentCell.Value first; a null cell value is kept as an empty string. The list is
        /// rebuilt on every call, and percentile is added only when there is at least one
        /// alternative name.
        /// </summary>
        public void Init(DistributionParser parser)
        {
            _strOldValue = (EditingControlDataGridView.CurrentCell.Value != null) ? EditingControlDataGridView.CurrentCell.Value.ToString() : "";
            this.Items.Clear();

            // The DistributionProperty is disposed once the list is filled, so only the names
            // copied into Items outlive this block.
            using (RSE.DistributionProperty p = parser.CreateDistributionProperty())
            {
                _bHasAltFunction = (p.AltFcnName != "");

                for (int i = 0; i < p.NumAltParams; i++)
                {
                    this.Items.Add(p.ParamAltNames[i]);
                }

                if (p.NumAltParams > 0)
                {
                    this.Items.Add("percentile");
                }
            }
        }

        public object Value
        {
            // Index 0, the first alternative name, reads as an empty string; any other index
            // returns the combo's SelectedText.
            get
            {
                if (SelectedIndex == 0)
                    return "";
                else
                    return SelectedText;
            }
            // With an alternative function, null or an empty string selects index 0 and any other
            // string becomes the text. Without one, the text becomes value.ToString(), or the old
            // value when value is null.
            set
            {
                if (_bHasAltFunction)
                {
                    if (value == null)
                    {
                        SelectedIndex = 0;
                        return;
                    }
                    else
                    {
                        String str = value as String;
                        if (str != "")
                            this.Text = str;
                        else
                            SelectedIndex = 0;
                    }
                    if (Text == "percentile")
                        Text = "50%";
                }
                else
                    Text = (value != null) ? value.ToString() : _strOldValue;
            }
        }

        /// <summary>
        /// A pick from the list copies the item into Text, or forces the old value back, and then
        /// tells the grid the cell is dirty so the grid asks for the value on commit.
        /// </summary>
        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);

            if (_bHasAltFunction)
            {
                Text = Items[SelectedIndex].ToString();
                if (Text == "percentile")
                    Text = "50%";
            }
            else
                Text = _strOldValue;

            if (_dataGridView != null)
                _dataGridView.NotifyCurrentCellDirty(true);
        }

        /// <summary>
        /// Reverts any typed change when edits are not allowed. Setting Text here raises this
        /// method again, but on the second pass the text already matches, so the recursion stops
        /// after one level; the percentile-to-50% rewrite stops the same way.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!_bHasAltFunction && Text != _strOldValue)
                Text = _strOldValue;

            if (_bHasAltFunction  && Text == "percentile")
                Text = "50%";

            if (_dataGridView != null)
                _dataGridView.NotifyCurrentCellDirty(true);

        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ucDistParamsCombo
            // 
            this.Sorted = false;
            this.Name = "ucDistParamsCombo";
            this.Size = new System.Drawing.Size(184, 25);
            this.ResumeLayout(false);
        }

        #endregion
    }

    /// <summary>
    /// A text cell that edits through ucDistParamsComboCell; the grid's Tag must hold the
    /// DistributionParser of the distribution being edited.
    /// </summary>
    internal class DistParamNameCell : DataGridViewTextBoxCell
    {
        public DistParamNameCell() : base()
        {
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Set the value of the editing control to the current cell value.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // A Tag of any other type throws InvalidCastException here.
            DistributionParser parser = (DistributionParser)this.DataGridView.Tag;

            ucDistParamsComboCell ctl = this.DataGridView.EditingControl as ucDistParamsComboCell;

            // Init must run before Value is set, because the setter depends on the
            // alternative-function flag and the old value that Init stores.
            ctl.Init(parser);
            ctl.Value = Value;
        }

        public override Type EditType
        {
            get { return typeof(ucDistParamsComboCell); }
        }

        /// <summary>
        /// This class adds no fields, so the base copy carries everything the cell holds.
        /// </summary>
        public override object Clone()
        {
            return base.Clone() as DistParamNameCell;
        }
    }
}
