/*
 * A cell-reference editor that serves as a DataGridView editing control. The grid hands it the
 * current cell value through EditingControlFormattedValue and reads it back the same way. When the
 * address changes, the AddressChanged handler marks the control as changed and reports the cell as
 * dirty to the grid. SkipDirty lets a caller load an address without that report.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldazo.UI
{
	public class ucRefEditEx : Teldazo.UI.RefEditControl, System.Windows.Forms.IDataGridViewEditingControl
	{
		/// <summary>
		/// Owning grid; null until the grid assigns EditingControlDataGridView, so the dirty
		/// notification checks it first.
		/// </summary>
		private System.Windows.Forms.DataGridView _dataGridView;
		/// <summary>
		/// Set by any address change made while SkipDirty is off; the grid reads and resets it
		/// through EditingControlValueChanged.
		/// </summary>
		private bool _valueChanged;
		/// <summary>
		/// While true, address changes neither set _valueChanged nor notify the grid; RefEditCell
		/// sets it only around its own assignment.
		/// </summary>
		private bool _skipDirty;
		private int _rowIndex;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public ucRefEditEx()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			AddressChanged+=new EventHandler(ucRefEditEx_AddressChanged);
		}

		#region Event Handlers
		private void ucRefEditEx_AddressChanged(object sender, EventArgs e)
		{
			// cascade the dataview's current cell dirty notification to the textbox value changed event
			if(!_skipDirty)
			{
				_valueChanged = true;
				if(_dataGridView != null && !_dataGridView.IsDisposed)
				{
					// Telling the grid the cell is dirty is what makes it commit the edited
					// address later.
					_dataGridView.NotifyCurrentCellDirty(true);
				}
			}
		}
		#endregion Event Handlers
		
		/// <summary>
		/// Write-only; the caller must set it back to false, or user edits stop reaching the grid.
		/// </summary>
		public bool SkipDirty
		{
			set{_skipDirty = value;}
		}

		#region Implementation of IDataGridViewEditingControl
		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			// The style is applied to the inner TextBoxControl, so the editor's own surface keeps
			// its look.
			TextBoxControl.Font = dataGridViewCellStyle.Font;
			TextBoxControl.ForeColor = dataGridViewCellStyle.ForeColor;
			TextBoxControl.BackColor = dataGridViewCellStyle.BackColor;
		}

		public DataGridView EditingControlDataGridView
		{
			get
			{
				return _dataGridView;
			}
			set
			{
				_dataGridView = value;
			}
		}
		
		public object EditingControlFormattedValue
		{
			get
			{
				return this.Address;
			}
			set
			{

				// Values that are not strings become null here.
				string strAddress = value as String;
				// The address is assigned only when it differs, so an unchanged value is not
				// written again.
				if (this.Address != strAddress)
				{
					this.Address = strAddress;
				}
			}
		}
		
		public int EditingControlRowIndex
		{
			get
			{
				return _rowIndex;
			}
			set
			{
				_rowIndex = value;
			}
		}
		
		public bool EditingControlValueChanged
		{
			get
			{
				return _valueChanged;
			}
			set
			{
				_valueChanged = value;
			}
		}
		
		public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{
			// Modifiers are masked off, so Shift+Tab is also left to the grid, like Tab.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Tab:
				case Keys.Return:
				case Keys.Escape:
				case Keys.Up:
				case Keys.Down:
					// The grid keeps these keys for navigation, commit and cancel; every other key
					// stays in the editor.
					return false;
				default:
					return true;
			}
		}

		public Cursor EditingPanelCursor
		{
			get
			{
				return Cursor;
			}
		}

		public Object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
			selectAll = true;
		}

		public bool RepositionEditingControlOnValueChange
		{
			get
			{
				// The editor keeps its position and size while the address changes.
				return false;
			}
		}
		#endregion Implementation of IDataGridViewEditingControl
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			// 
			// ucRefEditEx
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion

	}
}
