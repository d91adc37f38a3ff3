/*
 * A grid column of RefEditCell cells that all share one worksheet. Row metadata comes from
 * DistParamDesc objects kept in each row's Tag.
 */
using System;
using System.Windows.Forms;

// Other referenced libraries
using Excel = Microsoft.Office.Interop.Excel;

namespace Teldazo.UI
{
	/// <summary>
	/// Per-row parameter description; RefEditCell reads _bMultirange to choose between single-area
	/// and multi-area selection.
	/// </summary>
	public class DistParamDesc
	{
		public string _Name;
		public bool _bMultirange;
		public DistParamDesc(string strName, bool bMultirange)
		{
			_Name = strName;
			_bMultirange = bMultirange;
		}
	}
	
	public class RefEditColumn : DataGridViewColumn
	{
		/// <summary>
		/// The template cell carries the worksheet, and the grid copies it into each new cell of
		/// this column through RefEditCell.Clone.
		/// </summary>
		public RefEditColumn(Excel.Worksheet wksActive) : base(new RefEditCell(wksActive))
		{
			
		}

		public override DataGridViewCell CellTemplate
		{
			get
			{
				return base.CellTemplate;
			}
			set
			{
				if ((value != null) && !value.GetType().IsAssignableFrom(typeof(RefEditCell)))
				{
					throw new InvalidCastException("Must be a RefEditCell");
				}
				//We don't want to recreate UI if we set to the same template.
				if ((base.CellTemplate != value))
				{
					//All cells in this column will be replaced with the new RefEditCell type
					//but the Corresponding DataGridRow.Cells[#].Value of the above calls will remain intact since the cell types match, only the cell containers change.
					base.CellTemplate = value;
				}
			}
		}
	}
	
}
