/*
 * Collects the model's statistic cells, as returned by the engine for a problem, into
 * RiskStatistic objects and presents them grouped by worksheet, either as ribbon menu XML or as
 * tree nodes. Init must run first (the problem constructor calls it), since MenuXML and
 * PopulateTreeView only read the collection it fills.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BrireVel;
using RiskSolver.RSE;

namespace RiskSolver.SimModel
{
	//
	// RiskStatistics
	//
	internal class RiskStatistics:ResourcesHolder
	{
		private List<RiskStatistic>                _Statistics = new List<RiskStatistic>();
		//
		// RiskStatistics
		//
		public RiskStatistics(RiskSolver.RSE.Problem problem)
		{
			Init(problem);
		}
		public RiskStatistics()
		{
		}

		//
		// Collection
		//
		public List<RiskStatistic> Collection
		{
			get {return _Statistics;} 
		}
		// 
		// Init
		// 
		public bool Init(RiskSolver.RSE.Problem problem)
		{
			//
			// Clear the collection
			//
			_Statistics.Clear();
			//
			// Parse the statsistics
			//
			Object[] Stats = Global.RiskUtils.GetStatistics(problem);
			// A null result from the engine leaves the collection empty and returns true;
			// otherwise Init stops at the first cell that fails to parse and returns false,
			// keeping the statistics added before it.
			if (Stats != null)
				for (int i=0; i<Stats.Length; i++)
				{
					// Each entry's string form is resolved as an address through the Excel
					// application's Range.
					if(!ParseStatistic(Global.Application.Range[Stats[i].ToString(),Type.Missing]))
						return false;
				}
			return true;
		}
		//
		// ParseStatistic
		//
		public bool ParseStatistic(Microsoft.Office.Interop.Excel.Range range)
		{
			// Any exception from the RiskStatistic constructor is reported only as false.
			try
			{
                _Statistics.Add(new RiskStatistic(range));
				return true;
			}
			catch
			{
				return false;
			}
		}
		public string MenuXML
		{
			get 
			{
				string strMenu = 
					"<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\"> \r\n";
				//
				// How many worksheets?
				//
				Dictionary<string, string> wksh = new Dictionary<string,string>();
				int		count = 0;
				for (int i=0; i<Collection.Count; i++)
				{
					string wkshName = Collection[i].Range.Worksheet.Name;
					if(!wksh.ContainsKey(wkshName))
					{
						wksh[wkshName] = wkshName;
						count++;
					}
				}

				int istat = 1;
				foreach(string f in wksh.Values)
				{
					string idStat = "WKSID_" + ((int)istat).ToString();
					// Sub-menus appear only when statistics span two or more worksheets: with
					// Sheet1 and Sheet2 the items are wrapped in menus WKSID_1 and WKSID_2, while
					// with one sheet they sit directly in the outer menu.
					if(count>1)
					{
						strMenu += "<menu id=\"" + idStat + "\" label =\"" + System.Security.SecurityElement.Escape(f) +"\"> \r\n";
					}
					for (int i=0; i<Collection.Count; i++)
					{
						if(Collection[i].Range.Worksheet.Name==f)
						{
							strMenu += Collection[i].MenuXML;
						}
					}
					if(count>1)
					{
						strMenu += "</menu> \r\n";
					}
					istat++;
				}
				strMenu += "</menu> \r\n";
				return strMenu;
			}
		}
		//
		// PopulateTreeView
		//
		public void PopulateTreeView(TreeView tv)
		{
			tv.ImageList = ImgListStatistics;
			Dictionary<string, TreeNode> wksh = new Dictionary<string,TreeNode>();
			for (int i=0; i<Collection.Count; i++)
			{
				string wkshName = Collection[i].Range.Worksheet.Name;
				if(!wksh.ContainsKey(wkshName))
				{
					wksh[wkshName] = tv.Nodes.Add(wkshName, wkshName, "Worksheet.bmp", "Worksheet.bmp");
				}
				Collection[i].PopulateTreeView(wksh[wkshName]);
			}
			// A lone worksheet node is expanded so its statistics show at once.
			if(tv.Nodes.Count==1)
				tv.Nodes[0].Expand();
		}
	}
}
