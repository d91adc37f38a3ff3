/*
 * A hosted control that edits a cell value and raises CellChanged when it changes.
 */
using System.Windows.Forms;
using System;

namespace BrireVel
{
	public interface ICellControl
	{
		Object CellValue
		{
			get;
			set;
		}

		Control Control
		{
			get;
		}

		event EventHandler CellChanged;
	}


}
