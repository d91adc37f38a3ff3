/*
 * Wraps one workbook output range and renders it as tree nodes and as ribbon menu markup. A
 * multi-cell range is split at construction into single-cell children, so PopulateTreeView and
 * MenuXML each recurse one level: a parent for the range and a leaf for each cell.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace RiskSolver.SimModel
{
	/// <summary>
	/// Summary description for RiskOutput.
    /// This class represents a single RiskOutput object. A RiskOutput object refers (wraps) a Range object. 
	/// </summary>
	/// 
	internal class RiskOutput
	{
		private Excel.Range _range;
		private RiskOutputs _children;

		public const string PictWorksheet = "Worksheet.bmp";
		public const string PictRange = "Range.bmp";
		public const string PictOutput = "Output.bmp";

		public RiskOutput (Excel.Range range)
		{
			// we only populate the collection if we have more than one cell
			// otherwise we would create one extra level in the tree which we don't need
			_range = range;
			// Example: A1:B2 has four cells, so four single-cell children are built; each child
			// has one cell and gets an empty collection, which ends the recursion.
			if (_range.Cells.Count > 1)
			{
				_children = new RiskOutputs (range);
			}
			else
			{
				_children = new RiskOutputs();
			}
		}

		public bool HasChildren
		{
			get 
			{
				// Decided from the range's cell count, not from the collection, so a single cell
				// always counts as a leaf.
				return  ((_range.Cells.Count > 1));
			}
		}

		public RiskOutputs Children
		{
			get {return _children;}
		}

		public Excel.Range Range
		{
			get {return _range;}
		}

		public void PopulateTreeView (TreeNode tnParent)
		{
		    
		    
		    // create our Treenode
			string strAddress = _range.get_Address(true, true, Excel.XlReferenceStyle.xlA1, true);
            string strName = _range.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false); // not localized because it's subsequently converted
            strName = Global.ResourceLocator.GetRangeName(strName);
		    string strImage = HasChildren ? PictRange : PictOutput;
			TreeNode tnThis = tnParent.Nodes.Add(strAddress, strName, strImage, strImage);
			// the treenode references this RiskOutput for incremental updates
			tnThis.Tag = this;
			for (int i = 0; i < _children.Collection.Count; i++)
			{
				_children.Collection[i].PopulateTreeView(tnThis);
			}
		}

		public bool Contains (Excel.Range r)
		{
			// Outputs on a different worksheet are rejected by name before any geometry is
			// compared.
			if (_range.Worksheet.Name != r.Worksheet.Name)
				return false;
			// Counts as contained only if the combined range starts at this output's top-left cell
			// and has exactly its row and column counts.
			Excel.Range intersect = Global.Application.Range[r, _range];
			return (intersect.Row == _range.Row && intersect.Column == _range.Column &&
				intersect.Rows.Count == _range.Rows.Count && intersect.Columns.Count == _range.Columns.Count);


		}

		public System.Collections.Generic.List<string> Ranges
		{
			get 
			{
				System.Collections.Generic.List<string> ar = new System.Collections.Generic.List<string>();
				// Areas and Cells are 1-based; every cell of every area is listed by its external
				// absolute address, e.g. A1:A2,C1 yields three strings.
				for (int i = 1; i <= _range.Areas.Count; i++)
				{
					for (int j = 1; j <= _range.Areas[i].Cells.Count; j++)
					{
						ar.Add (((Excel.Range)_range.Areas[i].Cells[j]).get_Address(true, true, Excel.XlReferenceStyle.xlA1, true));
					}

				}
				return ar;
			}
		}

        public void IncrementalPopulate (System.Windows.Forms.TreeNode tnThis)
		{
			/// do nothing if the children have already
			/// been populated, or if there are no children

			if (_children != null || !HasChildren)
				return;
			// The previous cursor is saved so the finally block restores it whether population
			// completes or an exception is swallowed.
			Excel.XlMousePointer old = Global.Application.Cursor;
			try
			{
				Global.Application.Cursor = Excel.XlMousePointer.xlWait;
				_children = new RiskOutputs (_range);
				for (int i = 0; i < _children.Collection.Count; i++)
				{
					_children.Collection[i].PopulateTreeView(tnThis);
				}
				// New nodes are appended, so index 0 is the node that was first under tnThis
				// before this call, which is expected to be a single placeholder.
				tnThis.Nodes.RemoveAt(0);
				return;
			}
			catch
			{
				return;
			}
			finally 
			{ 
				Global.Application.Cursor = old;
			}
		}

        public string MenuXML
        {
            get
            {
                string strXML = "";
                string name = _range.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false);
                if (HasChildren)
                {
                    strXML = "<menu id=\"RangeID" + _range.Worksheet.Index + "_" + name.Replace('$', '_').Replace(':', '_').Replace(',', '_') +
                            "\" label =\"" + name + "\"> \r\n";
                    for (int i = 0; i < Children.Collection.Count; i++)
                    {
                        strXML += Children.Collection[i].MenuXML;
                    }
                    strXML += "</menu> \r\n";
                }
                else
                {
                    // A single cell becomes a button whose id is its sheet's index and the address
                    // with each '$' swapped for '_', e.g. $B$3 on the first sheet gives ID1__B_3,
                    // with the local address as its label.
                    strXML = "<button id=\"ID" + _range.Worksheet.Index + "_" + name.Replace('$', '_') +
                            "\" label=\"" + name + "\" onAction=\"Output_OnAction\"/> \r\n";
                }
                return strXML;
            }
        }



    }
}
