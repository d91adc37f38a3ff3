/*
 * A grid text cell that uses ucRefEditEx as its editor. Each cell carries the worksheet it was
 * created with. When editing starts it loads its value into the editor without marking the cell
 * dirty. It sets the editor's reference style from the row's DistParamDesc Tag and hands it that
 * worksheet.
 */
using System;
using System.Windows.Forms;

// Other referenced libraries
using Excel = Microsoft.Office.Interop.Excel;

namespace Teldazo.UI
{
	public class RefEditCell : DataGridViewTextBoxCell
	{
		private Excel.Worksheet _wksActive;
	
		public RefEditCell() : base()
		{
		}
		public RefEditCell(Excel.Worksheet wksActive) : base()
		{
			_wksActive = wksActive;
		}

		#region Override methods from DataGridViewCell
		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

			ucRefEditEx refEdit = DataGridView.EditingControl as ucRefEditEx;
			// A non-string cell value becomes null.
			string strDefault = Value as String;
			if (refEdit.Address != strDefault)
			{
				try
				{
					// The cell's own value is being loaded, so it must not count as a user edit;
					// the finally resets the flag even if the assignment throws.
					refEdit.SkipDirty = true;
					refEdit.Address = strDefault;
				}
				finally
				{
					refEdit.SkipDirty = false;
				}
			}
			RefStyle refStyle;
			// Each row's Tag must be a DistParamDesc; multirange rows allow several areas, other
			// rows a single area.
			if (((DistParamDesc)DataGridView.Rows[rowIndex].Tag)._bMultirange)
				refStyle = RefStyle.xlMergeMultiArea;
			else
				refStyle = RefStyle.xlMergeSingleArea;
			refEdit.RefStyle = refStyle;
			refEdit.ActiveWorksheet = _wksActive;
		}
		public override System.Type EditType
		{
			get { return typeof(ucRefEditEx); }
		}
		#endregion Override methods from DataGridViewCell

		public override object Clone()
		{
			RefEditCell cell = base.Clone() as RefEditCell;
			// base.Clone does not copy this private field, so it is copied here; otherwise the
			// grid's copies of the template would lose the worksheet.
			cell._wksActive = this._wksActive;
			return cell;
		}
	}
}
