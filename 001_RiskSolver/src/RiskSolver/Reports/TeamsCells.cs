/*
 * Builds compact JSON for a chat-app card listing the cells a user can pick, with a "checked" flag
 * that marks cells the workbook flags as critical. The optimization path reads monitored cells
 * from the model sheet in three passes and marks those whose range names match ranges gathered
 * from the solver_cri and solver_criv names. The simulation path loads the workbook into a
 * Problem, fills hidden TreeViews with outputs and inputs, and walks those trees. It groups items
 * by sheet and checks each leaf against "_critical" names. Both public methods return null when
 * nothing is listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using RiskSolver.RSE;
using static RiskSolver.Global;

namespace RiskSolver.Reports
{
	/// <summary>
	/// Builds the Json cell pickers for Teams from an optimization or
	/// simulation model workbook.
	/// </summary>
	internal static class TeamsCells
	{
		private static JObject Item(string strName, string strValue, bool bChecked, JArray items)
		{
			// Output shape: "value" appears only when non-null and "items" only when non-empty, so
			// a leaf carries a value and a container carries items.
			JObject jo = new JObject(new JProperty("name", strName));
			if (strValue != null)
				jo.Add("value", strValue);
			jo.Add("checked", bChecked);
			if (items != null && items.Count > 0)
				jo.Add("items", items);
			return jo;
		}

		private static JObject Group(string strName, string strKey, JArray items)
		{
			return new JObject(new JProperty("name", strName), new JProperty("key", strKey), new JProperty("items", items));
		}

		private static string Json(JArray groups)
		{
			// Wraps the groups as {"groups":[...]} with no indentation.
			return new JObject(new JProperty("groups", groups)).ToString(Newtonsoft.Json.Formatting.None);
		}

		private static string Unquote(string strRefersTo)
		{
			// A RefersTo text such as "=1" becomes "1", so it can be compared with plain strings
			// or parsed as a number.
			return strRefersTo.StartsWith("=") ? strRefersTo.Substring(1) : strRefersTo;
		}

		#region Optimization

		/// <summary>
		/// Json for optimization models: variables, functions and objective of
		/// the model sheet, with critical cells taken from the sheet's solver names.
		/// </summary>
		public static string Optimization(Worksheet wks)
		{
			Workbook wkb = (dynamic)wks.Parent;
			List<string> critical = CriticalRanges(wkb);

			JArray groups = new JArray();
			AddMonitors(wks, "Variables", Observed_Value.Variable, critical, groups);
			AddMonitors(wks, "Functions", Observed_Value.Function, critical, groups);
			AddMonitors(wks, "Objective", Observed_Value.Objective, critical, groups);

			// Null rather than an empty list when no pass produced cells.
			return groups.Count > 0 ? Json(groups) : null;
		}

		private static void AddMonitors(
      Worksheet wks,
      string strName,
      Observed_Value nObserv,
      List<string> critical,
      JArray groups)
		{
			using (MonitorValuesCollection mvc = new MonitorValuesCollection())
			{
				mvc.UseLastOptimizationValues = false;
				mvc.Init(wks, nObserv, true);
				// An empty pass adds no group, so the JSON has between zero and three groups.
				if (mvc.Count == 0)
					return;

				// Monitor ranges are workbook-qualified; strip the workbook so picker
				// items name the cell or block within the model sheet.
				string strBook = "[" + ((dynamic)wks.Parent).Name + "]";
				JArray items = new JArray();
				for (int i = 0; i < mvc.Count; i++)
				{
					MonitorValues mv = mvc[i];
					string strRange = mv.Range;
					// For a book named Model.xlsx the prefix is "[MODEL.XLSX]", so
					// "[MODEL.XLSX]Sheet1!$A$1" becomes "Sheet1!$A$1".
					if (strRange.StartsWith(strBook.ToUpperInvariant()))
						strRange = strRange.Substring(strBook.Length);
					string strRangeName = ResourceLocator.GetRangeName(strRange);
					// Computed once for the parent and reused for every child below, so a critical
					// block checks all of its cells.
					bool bCritical = critical.Contains(strRangeName);

					JArray children = null;
					if (mv.HasChildren)
					{
						using (MonitorValuesCollection mvcChildren = mv.Children)
						{
							children = new JArray();
							for (int j = 0; j < mvcChildren.Count; j++)
								children.Add(Item(ResourceLocator.GetRangeName(mvcChildren[j].Range), mvcChildren[j].Range, bCritical, null));
						}
					}

					items.Add(
            Item(
              ResourceLocator.GetRangeName(mv.Range),
              children != null && children.Count > 0 ? null : mv.Range,
              bCritical,
              children));
				}

				groups.Add(Group(strName, "cells", items));
			}
		}

		/// <summary>
		/// Range names of the critical objective, constraints and variables, as
		/// flagged by the active sheet's <c>solver_cri</c> and <c>solver_criv</c> names.
		/// </summary>
		private static List<string> CriticalRanges(Workbook wkb)
		{
			List<string> cri = new List<string>();
			// Names are read from the workbook's active sheet, not from the sheet passed to
			// Optimization.
			Worksheet wks = wkb.ActiveSheet;

			Func<string, string> fnGetName = (strName) =>
			{
				try
				{
					// Any failure, such as the name not existing, yields null, which the callers
					// treat as "not defined".
					return Unquote(wks.Names.Item(strName, Type.Missing, Type.Missing).RefersTo).Trim();
				}
				catch
				{
					return null;
				}
			};

			int nNum = 0;
			// With no solver_num, or with unparsable text, nNum stays 0 and no constraint flags
			// are read.
			int.TryParse(fnGetName("solver_num") ?? "0", out nNum);

			if (fnGetName("solver_cri") == "1")
				cri.Add("solver_opt");
			for (int i = 1; i <= nNum; i++)
			{
				if (fnGetName("solver_cri" + i.ToString()) == "1")
					cri.Add("solver_lhs" + i.ToString());
			}
			// Scans solver_criv, solver_criv1, solver_criv2 and so on until the first missing
			// name. If solver_criv2 is missing, solver_criv3 is never read.
			for (int i = 0; ; i++)
			{
				string strValue = fnGetName(i == 0 ? "solver_criv" : "solver_criv" + i.ToString());
				if (strValue == null)
					break;
				if (strValue == "1")
					cri.Add(i == 0 ? "solver_adj" : "solver_adj" + i.ToString());
			}

			List<string> rgs = new List<string>();
			foreach (string strName in cri)
			{
				// Each collected solver name is resolved to the range it refers to. Names that no
				// longer exist are dropped.
				string strValue = fnGetName(strName);
				if (strValue != null)
					rgs.Add(ResourceLocator.GetRangeName(strValue));
			}
			return rgs;
		}

		#endregion

		#region Simulation

		/// <summary>
		/// Json for simulation models: the workbook's outputs and inputs, with
		/// critical cells marked by the "_critical" names on their sheets.
		/// </summary>
		public static string Simulation(Workbook wkb)
		{
			Problem pro = null;
			try
			{
				pro = new Problem();
				// RSInit must run before the output and input readers are built from the problem.
				pro.RSInit(wkb);

				TreeView tvOut = new TreeView();
				TreeView tvIn = new TreeView();
				new SimModel.RiskOutputs(pro).PopulateTreeView(tvOut);
				new SimModel.RiskInputs(pro, true).PopulateTreeView(tvIn);

				JArray groups = new JArray();
				JArray outs = SimItems(wkb, tvOut, "solvero_");
				JArray ins = SimItems(wkb, tvIn, "solveri_");
				if (outs.Count > 0)
					groups.Add(Group("Outputs", "outs", outs));
				if (ins.Count > 0)
					groups.Add(Group("Inputs", "ins", ins));

				tvOut.Dispose();
				tvIn.Dispose();

				return groups.Count > 0 ? Json(groups) : null;
			}
			finally
			{
				// The problem is disposed even when initialization or tree building throws.
				if (pro != null)
					pro.Dispose();
			}
		}

		private static JArray SimItems(Workbook wkb, TreeView tv, string strPrefix)
		{
			JArray groups = new JArray();
			// Top-level tree nodes are sheets, found by their text. If the lookup fails, ws stays
			// null and IsCritical falls back only on qualified node names.
			foreach (TreeNode worksheetNode in tv.Nodes)
			{
				Worksheet ws = null;
				try
				{
					ws = wkb.Worksheets[worksheetNode.Text] as Worksheet;
				}
				catch
				{
				}

				JArray items = new JArray();
				foreach (TreeNode node in worksheetNode.Nodes)
				{
					// Lazily built children are populated before the walk, so SimNode sees the
					// full subtree.
					if (node.Tag is SimModel.RiskOutput && ((SimModel.RiskOutput)node.Tag).HasChildren)
						((SimModel.RiskOutput)node.Tag).IncrementalPopulate(node);
					else if (node.Tag is SimModel.RiskInput && ((SimModel.RiskInput)node.Tag).HasChildren)
						((SimModel.RiskInput)node.Tag).IncrementalPopulate(node);

					JObject it = SimNode(wkb, ws, node, strPrefix);
					if (it != null)
						items.Add(it);
				}
				if (items.Count > 0)
					groups.Add(Item(worksheetNode.Text, null, false, items));
			}

			// With a single sheet, the sheet level is removed and its items are returned directly.
			if (groups.Count == 1)
				return (JArray)groups[0]["items"];

			return groups;
		}

		private static JObject SimNode(Workbook wkb, Worksheet ws, TreeNode node, string strPrefix)
		{
			// Inner nodes become unchecked containers. A container whose subtree yields no leaves
			// is dropped.
			if (node.Nodes.Count > 0)
			{
				JArray items = new JArray();
				foreach (TreeNode child in node.Nodes)
				{
					JObject it = SimNode(wkb, ws, child, strPrefix);
					if (it != null)
						items.Add(it);
				}
				return items.Count > 0 ? Item(node.Text, null, false, items) : null;
			}

			if (node.Tag is SimModel.RiskOutput)
			{
				SimModel.RiskOutput ro = ((SimModel.RiskOutput)node.Tag);
				// The label is built from the sheet-qualified address. The value uses the external
				// address, which is also qualified by workbook.
				string strValue = ro.Range.Worksheet.Name + "!" + ro.Range.get_Address(true, true, XlReferenceStyle.xlA1, false, Type.Missing);
				return Item(
          ResourceLocator.GetRangeName(strValue),
          ro.Range.get_Address(true, true, XlReferenceStyle.xlA1, true, Type.Missing),
          IsCritical(wkb, ws, node.Name, strPrefix),
          null);
			}

			if (node.Tag is SimModel.RiskInput)
			{
				SimModel.RiskInput ri = ((SimModel.RiskInput)node.Tag);
				string strValue = ri.Range.Worksheet.Name + "!" + ri.Range.get_Address(true, true, XlReferenceStyle.xlA1, false, Type.Missing);
				// Inputs are identified by their Id. The label falls back to the distribution name
				// when MultiLabel returns null.
				string strLabel = SimModel.RiskInput.MultiLabel(ri.Id) ?? ResourceLocator.GetDistName(strValue);
				return Item(strLabel, ri.Id, IsCritical(wkb, ws, node.Name, strPrefix), null);
			}

			return null;
		}

		private static bool IsCritical(Workbook wkb, Worksheet ws, string strNodeName, string strPrefix)
		{
			// Example: with prefix "solvero_", node name "Sheet2!$B$5" becomes "sheet2!b5". The
			// method then looks on Sheet2 for a name "solvero_b5_critical".
			string strLower = (strNodeName ?? "").Replace("$", "").ToLowerInvariant();
			Worksheet wks = ws;
			int nBang = strLower.IndexOf('!');
			if (nBang >= 0)
			{
				try
				{
					// If the sheet lookup throws, the node's own sheet is used instead.
					wks = wkb.Worksheets[strLower.Substring(0, nBang)] as Worksheet;
				}
				catch
				{
					wks = ws;
				}
				strLower = strLower.Substring(nBang + 1);
			}
			if (wks == null)
				return false;

			string strCritical = strPrefix + strLower + "_critical";
			try
			{
				foreach (Name nm in wks.Names)
				{
					string strName = nm.Name;
					int nBang2 = strName.IndexOf('!');
					if (nBang2 >= 0)
						strName = strName.Substring(nBang2 + 1);
					if (!String.Equals(strName, strCritical, StringComparison.OrdinalIgnoreCase))
						continue;
					double dval;
					// The first matching name decides the result: true only when its value parses
					// to exactly 1.
					return Double.TryParse(Unquote(nm.RefersTo), out dval) && dval == 1;
				}
			}
			catch
			{
			}
			return false;
		}

		#endregion
	}
}
