/*
 * Holds the model's input variables as RiskInput items, in problem order, and groups them by
 * worksheet for a tree view, a combo box and a ribbon dynamic menu. Init builds one item per
 * problem variable and can share a growing list of earlier ranges, so that items on the same cell
 * can tell their distributions apart. The range constructors build one item per cell of a
 * multi-cell variable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using RiskSolver.RSE;
using Teldazo.UI;

namespace RiskSolver.SimModel
{
	internal class RiskInputs : ResourcesHolder
	{
		List<RiskInput> _Inputs = new List<RiskInput>();

		public RiskInputs(Problem problem, bool bDistLabels = false)
		{
			Init(problem, bDistLabels);
		}

		public RiskInputs(Range range, List<Range> earlier, int nBefore, bool bDistLabels)
		{
			foreach (Range area in range.Areas)
			{
				foreach (Range r in area.Cells)
				{
					Collection.Add(new RiskInput(r, earlier, nBefore, bDistLabels));
				}
			}
		}

		public RiskInputs(Range range)
		{
			foreach (Range area in range.Areas)
			{
				foreach (Range r in area.Cells)
				{
					Collection.Add(new RiskInput(r));
				}
			}
		}

		public RiskInputs()
		{
		}

		/// <summary>
		/// Each variable receives earlier.Count before it is added, which is its own position. All
		/// items share one list that keeps growing, but each looks only at the ranges ahead of it.
		/// Without distribution labels the list is null and every count is 0.
		/// </summary>
		public void Init(Problem problem, bool bDistLabels = false)
		{
			Collection.Clear();
			var earlier = bDistLabels ? new List<Range>() : null;
			foreach (Variable v in problem.Variables)
			{
				Range r = Global.Application.Range[v.Name];
				Collection.Add(new RiskInput(r, earlier, earlier != null ? earlier.Count : 0, bDistLabels));
				if (earlier != null) earlier.Add(r);
			}
		}

		public List<RiskInput> Collection { get { return _Inputs; } }

		public string MenuXML
		{
			get
			{
				string strMenu = "<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\"> \r\n";
				Dictionary<string,string> dWksh = new Dictionary<string, string>();
				int nWksh = 0;
				// The first pass collects distinct worksheet names. A submenu per worksheet, with
				// ids WKSID_1, WKSID_2 and so on, is emitted only when there are two or more;
				// otherwise the items sit directly in the root menu.
				for (int n = 0; n < Collection.Count; n++)
				{
					string strWorksheet = Collection[n].Range.Worksheet.Name;
					if (!dWksh.ContainsKey(strWorksheet))
					{
						dWksh[strWorksheet] = strWorksheet;
						nWksh++;
					}
				}
				int i = 1;
				foreach (string strWorksheet in dWksh.Values)
				{
					string strId = "WKSID_" + i.ToString();
					if (nWksh>1) strMenu += "<menu id=\"" + strId + "\" label =\"" + System.Security.SecurityElement.Escape(strWorksheet) + "\"> \r\n";
					for (int nn = 0; nn < Collection.Count; nn++)
					{
						if (Collection[nn].Range.Worksheet.Name == strWorksheet)
						strMenu += Collection[nn].MenuXML;
					}
					if (nWksh > 1) strMenu += "</menu> \r\n";
					i++;
				}
				strMenu += "</menu> \r\n";
				return strMenu;
			}
		}

		/// <summary>
		/// Creates one root node per worksheet, on the first variable found on it; a lone worksheet
		/// node is expanded.
		/// </summary>
		public void PopulateTreeView(TreeView tv)
		{
			tv.ImageList = ImgListVariables;
			Dictionary<string, TreeNode> dWksh = new Dictionary<string, TreeNode>();
			int nCount = Collection.Count;
			for (int n = 0; n < nCount; n++)
			{
				string strWorksheet = Collection[n].Range.Worksheet.Name;
				if (!dWksh.ContainsKey(strWorksheet))
				{
					dWksh[strWorksheet] = tv.Nodes.Add(strWorksheet, strWorksheet, "Worksheet.bmp", "Worksheet.bmp");
				}
				Collection[n].PopulateTreeView(dWksh[strWorksheet]);
			}
			if (tv.Nodes.Count ==1) tv.Nodes[0].Expand();
		}

		/// <summary>
		/// Each worksheet heading is appended once at indent 1, and each variable is inserted
		/// directly below its heading, so a later variable on that sheet lands above the earlier
		/// ones.
		/// </summary>
		public void PopulateCombo(ComboboxEx cbEx)
		{
			Dictionary<string, int> dWksh = new Dictionary<string, int>();
			int nCount = Collection.Count;
			for (int n = 0; n < nCount; n++)
			{
				string strWorksheet = Collection[n].Range.Worksheet.Name;
				if (!dWksh.ContainsKey(strWorksheet))
				{
					int nAdded = cbEx.ItemsEx.Add(strWorksheet, cbEx.ImageList.Images.IndexOfKey("Worksheet.bmp"));
					cbEx.ItemsEx[nAdded].Indent = 1;
					dWksh[strWorksheet] = nAdded;
				}
				int nHead = dWksh[strWorksheet];
				int nBefore = cbEx.ItemsEx.Count;
				Collection[n].PopulateCombo(cbEx, nHead);
				int nShift = cbEx.ItemsEx.Count - nBefore;
				foreach (string strKey in new List<string>(dWksh.Keys))
				{
					if (dWksh[strKey] > nHead) dWksh[strKey] += nShift;
				}
			}
		}

	}

}
