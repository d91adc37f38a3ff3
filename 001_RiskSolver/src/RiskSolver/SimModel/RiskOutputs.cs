/*
 * Holds a flat list of RiskOutput objects, built either from a problem's functions resolved by
 * name to workbook ranges or from every cell of one range. Both renderings group the list by
 * worksheet name: PopulateTreeView adds one root node per sheet and lets each output add its own
 * subtree, while MenuXML adds per-sheet submenus only when there is more than one sheet.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;

namespace RiskSolver.SimModel
{
	/// <summary>
	/// Summary description for RiskOutputs.
    /// This class represents a collection of RiskOutput objects. It has two constructors. The first constructor accepts an entire 
    /// RSOL problem. It generates RiskOutput objects for every Output cell in the problem. The second constructor accepts a Range
    /// object, and generates a collection of RiskOutput objects that wrap each cell of this range. 
	/// </summary>
	internal class RiskOutputs : RiskSolver.SimModel.ResourcesHolder
	{
		/// <summary>
		/// Backing list shared by all constructors and exposed through Collection; Init clears it
		/// before refilling.
		/// </summary>
		List<RiskOutput> _Outputs = new List<RiskOutput>();

		public RiskOutputs (RiskSolver.RSE.Problem problem) : base ()
		{
		    
			Init (problem);
		}

	
		/// <summary>
		/// constructor creates a RiskOutputs collection 
		/// </summary>
		/// <param name="range">the range consists of one or more output cells</param>
        public RiskOutputs(Excel.Range range)
        {
            // you can think of the range as being made up of one or more subranges.
            // every cell of every subrange is added to our collection
            for (int i = 1; i <= range.Areas.Count; i++)
            {
                // Areas and their Cells are 1-based; e.g. A1:A2,C1 has two areas and yields three
                // single-cell outputs.
                for (int j = 1; j <= range.Areas[i].Cells.Count; j++)
                {
                    Collection.Add(new RiskOutput((Excel.Range)range.Areas[i].Cells[j]));
                }
            }
        }

	
		/// <summary>
		/// Leaves the list empty; RiskOutput uses this for single-cell outputs, which have no
		/// children.
		/// </summary>
		public RiskOutputs(): base()
		{

		}

		public void Init (RiskSolver.RSE.Problem problem)
		{
			Collection.Clear();

			// first add all the relevant output cells on the worksheet
			foreach(RSE.Function f in problem.Functions)
			{
				// Each function's Name is looked up as a range reference, giving one output per
				// function, which may itself span several cells.
				Collection.Add (new RiskOutput ((Excel.Range)Global.Application.Range[f.Name]));
			}
		}

		public List<RiskOutput> Collection
		{
			get {return _Outputs;}
		}

        public string MenuXML
        {
            get
            {
                string strXML = "<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\"> \r\n";
                Dictionary<string, string> worksheets = new Dictionary<string, string>();
                // The first pass records each distinct worksheet name once and counts them, so the
                // second pass knows whether to wrap outputs in per-sheet submenus.
                int nWorksheets = 0;
                for (int i = 0; i < Collection.Count; i++)
                {
                    string strWorkSheet = Collection[i].Range.Worksheet.Name;
                    if (!worksheets.ContainsKey(strWorkSheet))
                    {
                        worksheets[strWorkSheet] = strWorkSheet;
                        nWorksheets++;
                    }
                }

                int nSheet = 1;
                foreach (string strWorkSheet in worksheets.Values)
                {
                    // Submenu ids are numbered from 1 in the order the sheets are enumerated, e.g.
                    // WKSID_1, WKSID_2.
                    string strID = "WKSID_" + nSheet.ToString();
                    // only create a worksheet menu if there is more than one worksheet
                    if (nWorksheets > 1)
                    {
                        strXML += "<menu id=\"" + strID + "\" label =\"" + System.Security.SecurityElement.Escape(strWorkSheet) + "\"> \r\n";
                    }
                    // The outputs are rescanned for every sheet, so each output appears exactly
                    // once, under its own sheet's group.
                    for (int i = 0; i < Collection.Count; i++)
                    {
                        if (Collection[i].Range.Worksheet.Name == strWorkSheet)
                        {
                            strXML += Collection[i].MenuXML;
                        }
                    }
                    if (nWorksheets > 1)
                    {
                        strXML += "</menu> \r\n";
                    }
                    nSheet++;
                }
                // Closes the outer menu element opened with the namespace declaration at the
                // start.
                strXML += "</menu> \r\n";  
                 
                return strXML;
            }
        }

		public void PopulateTreeView(System.Windows.Forms.TreeView tv)
		{
			// The image list supplies the worksheet, range and output images named by the
			// RiskOutput constants.
			tv.ImageList = ImgListFunctions;
			Dictionary<string, System.Windows.Forms.TreeNode> worksheets = new Dictionary<string, System.Windows.Forms.TreeNode>();

			// first add the worksheets
			for (int i = 0; i < Collection.Count; i++)
			{
				string strWorkSheet = Collection[i].Range.Worksheet.Name;
                // A sheet's root node is created the first time one of its outputs is met, keyed
                // and labelled by the sheet name, and later outputs on that sheet reuse it.
                if (!worksheets.ContainsKey (strWorkSheet))
					worksheets[strWorkSheet] =tv.Nodes.Add(strWorkSheet, strWorkSheet, RiskOutput.PictWorksheet, RiskOutput.PictWorksheet);
				Collection[i].PopulateTreeView(worksheets[strWorkSheet]);
			}

			// there should always be at least one worksheet...
			if (tv.Nodes.Count == 1)
				tv.Nodes[0].Expand();
		}
		
	}
}
