/*
 * Wraps one model input variable, either a single Excel cell or a multi-cell range, and builds its
 * entries for a tree view, an indented combo box and ribbon menu XML. A range gets one child per
 * cell through RiskInputs; tree children are built only when the node is expanded. When several
 * variables share one cell, each receives the list of variables ahead of it, and DistIndex counts
 * how many of those overlap its cell. Id, SplitId and MultiLabel use that index to key, decode and
 * label the separate distribution calls inside the cell formula.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using RiskSolver.RSE;
using Teldazo.UI;

namespace RiskSolver.SimModel
{
	internal class RiskInput
	{
		public const string PictWorksheet = "Worksheet.bmp";
		public const string PictRange = "Range.bmp";
		public const string PictDistribution = "Distribution.bmp";

		Range _range;
		/// <summary>
		/// Holds per-cell children for a range, or an empty collection for a single cell, so
		/// Children is never null after construction.
		/// </summary>
		RiskInputs _children = null;
		/// <summary>
		/// Variables listed ahead of this one in model order, shared by all of them; only the first
		/// _nBefore entries count. Null when distribution labels are off.
		/// </summary>
		List<Range> _earlier;
		int _nBefore;
		bool _bDistLabels;
        public RiskInput(Range range) : this(range, null, 0, false)
        {
        }

        /// <summary>
        /// -1 until DistIndex is first read, then cached.
        /// </summary>
        int _nDist = -1;

        public RiskInput(Range range, List<Range> earlier, int nBefore, bool bDistLabels)
		{
			_range = range;
			_earlier = earlier;
			_nBefore = nBefore;
			_bDistLabels = bDistLabels;

			// More than one cell marks a range; its cells become children at once, each with the
			// same earlier list and count.
			if (_range.Cells.Count > 1)
			{
				_children = NewChildren();
			}
			else
			{
				_children = new RiskInputs();
			}
		}

		RiskInputs NewChildren()
		{
			return new RiskInputs(_range, _earlier, _nBefore, _bDistLabels);
		}

		// 0-based index of this distribution among the distributions on its cell: the number of
		// earlier variables (up to _nBefore) on the same worksheet whose ranges intersect this
		// single cell.
		public int DistIndex
		{
			// Example: variables $A$1, $B$1:$B$3 and $A$1 in that order. The third has _nBefore 2,
			// and only $A$1 intersects it, so its index is 1. A multi-cell range always gets 0,
			// and an intersect that throws counts as no overlap.
			get
			{
				if (_nDist < 0)
				{
					_nDist = 0;

					for (int n = 0; _earlier != null && _range.Cells.Count == 1 && n < _nBefore && n < _earlier.Count; n++)
					{
						try
						{
							Range prev = _earlier[n];
							// ranges on different worksheets cannot intersect
							if (prev.Worksheet.Name == _range.Worksheet.Name &&
								Global.Application.Intersect(prev, _range) != null)
							{
								_nDist++;
							}
						}
						catch
						{
						}
					}
				}

				return _nDist;
			}
		}

		// Unique key for this variable: plain address, or "Addr(n)" for the n-th
		// distribution on its cell (n >= 2).
		public string Id
		{
			get
			{
				string addr = _range.Address[true, true, XlReferenceStyle.xlA1, true, Type.Missing];
				int n = DistIndex;
				// Index 1 becomes the suffix (2), so the suffix is 1-based while DistIndex is
				// 0-based.
				return n > 0 ? addr + "(" + (n + 1) + ")" : addr;
			}
		}

		// Splits an id back into (A1 address, 0-based distribution index). "Sheet1!A1" -> (that, 0);
		// "Sheet1!A1(2)" -> (that, 1).
		public static void SplitId(string strId, out string strAddress, out int nDist)
		{
			// The greedy first group leaves only the final parenthesised digits for the index. An
			// id without such a suffix keeps index 0, and a null id yields a null address.
			var match = System.Text.RegularExpressions.Regex.Match(strId ?? "", @"^(.*)\((\d+)\)$");
			if (match.Success)
			{
				strAddress = match.Groups[1].Value;
				nDist = int.Parse(match.Groups[2].Value) - 1;
			}
			else
			{
				strAddress = strId;
				nDist = 0;
			}
		}

		public static string AddressOf(string strId)
		{
			string a;
			int n;
			SplitId(strId, out a, out n);
			return a;
		}

		static string CellFormula(Microsoft.Office.Interop.Excel.Range r)
		{
			// Only single cells are read; a Formula value that is not a string, or any COM error,
			// gives an empty string.
			try { return r.Cells.Count == 1 ? (r.Formula as string ?? "") : ""; }
			catch { return ""; }
		}

		// Short label ("$B$2: <distribution call>") for one distribution of a cell that holds
		// several; null when the cell holds fewer than two or on any error.
		public static string MultiLabel(string strId)
		{
			string strAddress;
			int n;
			SplitId(strId, out strAddress, out n);
			try
			{
				var cell = Global.Application.Range[strAddress];
				string formula = CellFormula(cell);
				if (DistributionParser.FindDistPositions(formula).Count < 2) return null; // lone distribution
				string text = DistributionParser.DistCallText(formula, n);
				// A call longer than 32 characters keeps its first 30 plus an ellipsis, so a
				// 40-character call becomes 31 characters.
				if (text.Length > 32) text = text.Substring(0, 30) + "…";
				// Local address without workbook or sheet, for example $B$2.
				return cell.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing] + ": " + text;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Parses the distribution named by an id. For a cell with several calls, the chosen call
		/// is prefixed with '=' and parsed as a formula on its own. For one call or none, or when
		/// the chosen call's text is empty, the whole cell formula is parsed.
		/// </summary>
		public static Distribution ParseDistribution(string strId)
		{
			string strAddress;
			int n;
			SplitId(strId, out strAddress, out n);
			var cell = Global.Application.Range[strAddress];
			string formula = CellFormula(cell);
			if (DistributionParser.FindDistPositions(formula).Count > 1)
			{
				string text = DistributionParser.DistCallText(formula, n);
				if (text != "")
				{
					// parse only the selected distribution call of the cell's formula
					return new Parser().ParseDistribution(cell, "=" + text);
				}
			}
			return new Parser().ParseDistribution(cell);
		}

		public bool HasChildren { get { return _range.Cells.Count > 1; } }

		public RiskInputs Children { get { return _children; } }

		public Range Range { get { return _range; } }



		public void PopulateTreeView(TreeNode tnParent)
		{
			// The default key is the full external address. A distribution name registered for
			// that key becomes the label; otherwise the local address is used.
			string sKey = _range.Address[true, true, XlReferenceStyle.xlA1, true, Type.Missing];
			string sLabel = Global.ResourceLocator.GetDistName(sKey);
			if (sLabel == sKey)
			{
				sLabel = _range.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing];
			}
			// A distribution on a cell holding several is labelled by its own formula snippet.
			string multi = (HasChildren || !_bDistLabels) ? null : MultiLabel(Id);
			if (multi != null)
			{
				// Using Id as the key gives each distribution of a shared cell its own tree key.
				sKey = Id;
				sLabel = multi;
			}
			// A range whose first cell holds several distributions is labelled with its own
			// address followed by that cell's formula snippet.
			if (HasChildren && _bDistLabels && Children.Collection.Count > 0)
			{
				string childMulti = MultiLabel(Children.Collection[0].Id);
				int colon = childMulti != null ? childMulti.IndexOf(": ") : -1;
				if (colon >= 0)
				{
					sLabel = _range.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing] + childMulti.Substring(colon);
				}
			}
			string img = HasChildren ? PictRange : PictDistribution;
			TreeNode tnThis = tnParent.Nodes.Add(sKey, sLabel, img, img);
			tnThis.Tag = this;
			// A range gets a placeholder child that copies this node, so the node can be expanded;
			// IncrementalPopulate later swaps it for the real cells.
			if (HasChildren)
			{
				tnThis.Nodes.Add(sKey, sLabel, img, img);
			}
		}

		/// <summary>
		/// Inserts this entry directly below the item at nFrom, one indent deeper, with this object
		/// attached.
		/// </summary>
		public void PopulateCombo(ComboboxEx cbEx, int nFrom)
		{
			string strName = _range.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing];
			string strImage = HasChildren ? PictRange : PictDistribution;

			int nNext = nFrom + 1;
			cbEx.ItemsEx.Insert(nNext, strName, cbEx.ImageList.Images.IndexOfKey(strImage), this);
			cbEx.ItemsEx[nNext].Indent = cbEx.ItemsEx[nFrom].Indent + 1;

			if (HasChildren)
			{
				if (_children==null) _children = NewChildren();
				// Children are inserted in reverse, each just below this entry. Each insert pushes
				// the earlier ones down, so the final order matches the collection: c2 goes in
				// first, then c1 above it, then c0 on top.
				for (int n = _children.Collection.Count - 1; n >= 0; --n)
				{
					_children.Collection[n].PopulateCombo(cbEx, nNext);
				}
			}
		}
		/// <summary>
		/// True when r covers all of this variable's cells on the same worksheet: the intersection
		/// must start at the same cell and have the same size. For $B$2:$C$3, r = $A$1:$D$4 gives
		/// true and r = $B$2:$B$3 gives false.
		/// </summary>
		public bool Contains(Range r)
		{
			if (_range.Worksheet.Name != r.Worksheet.Name) return false;
			Range rc = Global.Application.Intersect(r, _range);
			if (rc == null) return false;
			return rc.Row == _range.Row && rc.Column == _range.Column && rc.Rows.Count == _range.Rows.Count && rc.Columns.Count == _range.Columns.Count;
		}

		/// <summary>
		/// Lists every cell of every area as a full external address, in area order and then cell
		/// order; Excel collections are 1-based.
		/// </summary>
		public List<string> Ranges
		{
			get
			{
				List<string> list = new List<string>();
				for (int nArea = 1; nArea <= _range.Areas.Count; ++nArea)
				{
					for (int nn = 1; nn <= _range.Areas[nArea].Cells.Count; ++nn)
						list.Add((_range.Areas[nArea].Cells[nn] as Range).Address[true, true, XlReferenceStyle.xlA1, true, Type.Missing]);
				}
				return list;
			}
		}

		/// <summary>
		/// Runs only for a range whose node still holds just its placeholder; a node with more than
		/// one child is left alone. Real children are added after the placeholder, which is then
		/// removed at index 0. Excel's wait cursor is shown meanwhile and restored in finally, even
		/// when an error is swallowed.
		/// </summary>
		public void IncrementalPopulate(TreeNode tnThis)
		{
			if (!HasChildren || tnThis.Nodes.Count == 0 || tnThis.Nodes.Count > 1) return;
			XlMousePointer mp = Global.Application.Cursor;
			try
			{
				Global.Application.Cursor = XlMousePointer.xlWait;
				_children = NewChildren();
				for (int n = 0; n < _children.Collection.Count; ++n)
				{
					_children.Collection[n].PopulateTreeView(tnThis);
				}
				tnThis.Nodes.RemoveAt(0);
			}
			catch { }
			finally
			{
				Global.Application.Cursor = mp;
			}
		}

		/// <summary>
		/// A range becomes a submenu of its cells, and a cell becomes a button that calls
		/// Input_OnAction. The button id is the sheet's index, the local address with each '$'
		/// replaced by '_', and the distribution's index in its cell, so $B$2 on the first sheet
		/// gives ID1__B_2_0.
		/// </summary>
		public string MenuXML
		{
			get
			{
				string strMenu = "";
				string strName = _range.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing];

				if (HasChildren)
				{
					strMenu = "<menu id=\"RangeID" + Guid.NewGuid().ToString("N") + "\" label =\"" + strName + "\"> \r\n";
					for (int i = 0; i < Children.Collection.Count; i++)
					{
						strMenu += Children.Collection[i].MenuXML;
					}
					strMenu += "</menu> \r\n";
				}
				else
				{
					strMenu = "<button id=\"ID" + _range.Worksheet.Index + "_" + strName.Replace('$', '_') + "_" + DistIndex + "\" label=\"" + strName + "\" onAction=\"Input_OnAction\"/> \r\n";
				}
				return strMenu;
			}
		}

	}
}
