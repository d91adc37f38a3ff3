/*
 * Recognizes spreadsheet cells whose formulas call one of a fixed list of simulation statistic
 * functions, extracts the function name and parameter strings, and shows them as nodes in a
 * Windows Forms tree. The constructor parses either a single cell's formula or a multi-cell
 * range's shared array formula through one shared Parser. A multi-cell range without a shared
 * array formula is left unparsed and becomes a collapsible node. PopulateTreeView adds the node,
 * and IncrementalPopulate must follow on expansion to split such a range into per-cell or
 * per-array statistics and replace the placeholder child. MenuXML describes the same range as a
 * ribbon button.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RiskSolver.SimModel
{
    /// <summary>
    /// Represents a horizontal or vertical range in a spreadsheet that contains statistic function and the parameters to those functions.
    /// </summary>
    class RiskStatistic
    {
        /// <summary>
        /// Initializes a new instance of the RiskStatistic class.
        /// </summary>
        /// <param name="range">The range to initialize.</param>
        public RiskStatistic(Microsoft.Office.Interop.Excel.Range range)
        {
            int nCount = range.Count;
            _Range = range;
            // A single cell is always parsed and throws on failure. A multi-cell range is parsed
            // only when it holds one array formula; otherwise name and parameters stay null, and
            // HasChildren is true, so IncrementalPopulate splits the range later.
            if (nCount == 1)
            {
                // ParseStatistic returns false only for an empty formula or one not starting with
                // '=', so this throws for constants and blank cells, not for formulas lacking a
                // listed function.
                if (!ParseStatistic(range, range.Formula.ToString(), out _strName, out _Params))
                    throw new System.ApplicationException("Unknown statistic at: " + Global.ResourceLocator.GetRangeName(range.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing]));
            }
            else
            {
                if (range.FormulaArray.ToString() != "")
                {
                    if (!ParseStatistic(range, range.FormulaArray.ToString(), out _strName, out _Params))
                        throw new System.ApplicationException("Unknown statistic at: " + Global.ResourceLocator.GetRangeName(range.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing]));
                }
            }
        }
        /// <summary>
        /// Image keys given to each TreeNode as both image and selected-image key, marking a range
        /// to expand, a parsed statistic, a parameter that resolved to a range, or one that did
        /// not.
        /// </summary>
        public const string PictWorksheet = "Worksheet.bmp";
        public const string PictRange = "Range.bmp";
        public const string PictStatistic = "Statistic.bmp";
        public const string PictOutput = "Output.bmp";
        public const string PictStatParam = "StatParam.bmp";

        private Microsoft.Office.Interop.Excel.Range _Range;
        private List<string> _Params;
        private string _strName;

        /// <summary>
        /// Names are lowercased once so FindStat can match a lowercased formula whatever the casing
        /// on either side. FindStat returns the leftmost call when a formula holds several, whatever
        /// the order of entries here.
        /// </summary>
        static private string[] _arrStats = { "PsiAbsDev".ToLower(), "PsiBVar".ToLower(), "PsiCTrials".ToLower(), "PsiCoeffVar".ToLower(),
                "PsiCorrelation".ToLower(), "PSICurrentSim".ToLower(), "PSICurrentTrial".ToLower(), "PsiCurrentOpt".ToLower(), "PsiCVaR".ToLower(),
                "PsiExpGain".ToLower(), "PsiExpGainRatio".ToLower(), "PsiExpLoss".ToLower(), "PsiExpLossRatio".ToLower(), "PsiExpValMargin".ToLower(),
                "PsiFrequency".ToLower(), "PsiKendallTau".ToLower(), "PsiKurtosis".ToLower(), "PsiMax".ToLower(), "PsiMean".ToLower(), "PsiMeanCI".ToLower(),
                "PsiMedian".ToLower(), "PsiMin".ToLower(), "PsiMode".ToLower(), "PsiPercentile".ToLower(), "PsiRange".ToLower(), "PsiSemiDev".ToLower(),
                "PsiSemiVar".ToLower(), "PsiSkewness".ToLower(), "PsiSpearmanRho".ToLower(), "PsiStdErr".ToLower(), "PsiStdDev".ToLower(), "PsiStdDevCI".ToLower(),
                "PsiTarget".ToLower(), "PsiVariance".ToLower(), "PsiCITrials".ToLower(), "PsiCount".ToLower(), "PsiMeanCIB".ToLower(), "PsiSemiDev2".ToLower(), "PsiSemiVar2".ToLower()
                };

        /// <summary>
        /// Find PSI functions in a formula
        /// </summary>
        /// <param name="str">The formula to search</param>
        /// <param name="nStatIndex">The index of the PSI function in the _arrStats array</param>
        /// <returns>Index of the PSI function, -1 if no PSI function found.</returns>
        private static int FindStat(string str, out int nStatIndex)
        {
            nStatIndex = -1;
            str = str.ToLower();
            int nIndex;
            int nFound = -1;
            // Returns the leftmost call: for "=PsiMean(A1)+PsiCount(B1)", PsiMean (entry 18) at
            // position 1 wins over PsiCount (entry 35) at position 13.
            for (int ix=_arrStats.Length-1; ix>=0; ix--)
            {
                // Requiring the parenthesis keeps psisemidev from matching inside psisemidev2( and
                // psimeanci from matching inside psimeancib(.
                nIndex = str.IndexOf(_arrStats[ix] + "(");
                if (nIndex >= 0 && (nFound < 0 || nIndex < nFound))
                {
                    nStatIndex = ix;
                    nFound = nIndex;
                }
            }
            return nFound;
        }

        /// <summary>
        /// Determines if a formula contains a PSI function
        /// </summary>
        /// <param name="str">The formula to test.</param>
        /// <returns>True if the formula contains a PSI statistics function.</returns>
        public static bool IsStatistics(string str)
        {
            // Only text starting with '=' counts as a formula, so a constant that merely contains
            // a function name is rejected.
            if (str == "" || (str != "" && str[0] != '='))
                return false;
            int nIndex = 0;
            int nStatIndex;
            nIndex = FindStat(str, out nStatIndex);
            return nIndex >= 0;
        }

        /// <summary>
        /// Determines if a range contains a formula that has a PSI function.
        /// </summary>
        /// <param name="range">The range to test</param>
        /// <returns>True if the range contains a formula with a PSI statistics function</returns>
        public static bool IsStatistics(Microsoft.Office.Interop.Excel.Range range)
        {
            return IsStatistics(range.Formula.ToString());
        }

        /// <summary>
        /// Gets the name of the statistic associated with the range
        /// </summary>
        public string Name
        {
            get
            {
                return _strName;
            }
        }
        /// <summary>
        /// Gets the range associated with the statistic
        /// </summary>
        public Microsoft.Office.Interop.Excel.Range Range
        {
            get
            {
                return _Range;
            }
        }
        /// <summary>
        /// Gets the list of strings that represent the parameters for the statistic.
        /// </summary>
        public List<string> Params
        {
            get
            {
                return _Params;
            }
        }

        /// <summary>
        /// Gets the list of RiskStatistic objects for the range.
        /// </summary>
        public List<RiskStatistic> Collection
        {
            get
            {
                return _Statistics;
            }
        }

        /// <summary>
        /// Gets whether the range spans several cells without a common array formula.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                // Reads Excel on every call. A single cell or a range sharing one array formula
                // has its own parsed name and parameters; any other multi-cell range has neither
                // and must be expanded.
                return _Range.FormulaArray.ToString() == "" && _Range.Cells.Count > 1;
            }
        }

        /// <summary>
        /// One parser serves all instances, and ParseStatistic resets its CurIndex before each call
        /// it parses so position from an earlier parse does not carry over.
        /// </summary>
        private static Parser _parser = new Parser();
        /// <summary>
        /// Parses the formula associated with a <see cref="Range"/> to find a statistic
        /// </summary>
        private bool ParseStatistic(Microsoft.Office.Interop.Excel.Range range, string strFormula, out string strFunction, out List<string> listParams)
        {
            strFunction = "";
            listParams = new List<string>();
            // Any formula starting with '=' yields true, even with no listed function, leaving an
            // empty name and an empty parameter list.
            if (strFormula == "" || (strFormula != "" && strFormula[0] != '='))
                return false;
            int nStatIndex;
            int nIndex = FindStat(strFormula, out nStatIndex);
            // Each pass cuts the formula at the next match, parses that call, then cuts past it.
            // listParams is shared across passes, so the parameters of every statistic in the
            // formula accumulate, while strFunction ends as the name from the last pass.
            while (nIndex >= 0)
            {
                strFormula = strFormula.Substring(nIndex);
                List<bool> listSpaces = new List<bool>();
                List<int> listLinks = new List<int>();
                List<int> listLength = new List<int>();
                List<string> listPass = new List<string>();
                _parser.CurIndex = 0;
                _parser.ParseFunction(strFormula, 0, out strFunction, listPass, listSpaces, listLinks, listLength);
                listParams.AddRange(listPass);

                int nEnd = strFunction.Length;
                // With no links the cut skips only the function name; otherwise it lands one past
                // the last link's position plus length, so the next FindStat searches only what
                // follows.
                if (listLinks.Count > 0)
                    nEnd = listLinks[listLinks.Count - 1] + listLength[listLength.Count - 1] + 1;
                strFormula = strFormula.Substring( nEnd);
                nIndex = FindStat(strFormula, out nStatIndex);
            }
            return true;
        }
        /// <summary>
        /// Gets the XML to be used in adding an item to the ribbon
        /// </summary>
        public string MenuXML
        {
            get
            {
                // Absolute A1 address without workbook or sheet, used in the button id after the
                // prefix "ID" and as its label; Statistic_OnAction names the callback the ribbon
                // invokes.
                string refersTo = Range.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing];
                string str = "<button id=\"ID" + refersTo + "\"" + " label=\"" + refersTo +"\" onAction=\"Statistic_OnAction\"/> \r\n";
                return str;
            }
        }

        private List<RiskStatistic> _Statistics = null;
        /// <summary>
        /// Updates the Range Tab of the ResourcePanel (called by the PopulateTreeView method)
        /// </summary>
        /// <param name="tnParent">The parent node in the ResourcePanel.</param>
        public void PopulateTreeView(TreeNode tnParent)
        {
            string name = _Range.Address[true, true, XlReferenceStyle.xlA1, false, Type.Missing];
            // An unparsed range gets a placeholder child with the same key and text so the tree
            // shows an expand glyph; IncrementalPopulate replaces it on first expansion.
            if (HasChildren)
            {
                TreeNode tnReference = tnParent.Nodes.Add(name, name, PictRange, PictRange);
                tnReference.Tag = this;
                tnReference.Nodes.Add(name, name, PictRange, PictRange); // add a dummy node for incremental open
            }
            else
            {
                // An address $B$2 whose parsed name is PsiMean is shown as "$B$2 [PsiMean]".
                name += " [" + _strName + "]";
                TreeNode tnReference = tnParent.Nodes.Add(name, name, PictStatistic, PictStatistic);
                tnReference.Tag = this;
                for (int iRange = 0; iRange < _Params.Count; iRange++)
                {
                    Microsoft.Office.Interop.Excel.Range rg = null;
                    // Each parameter is tried as a range reference, and the exception for text
                    // that is not one is swallowed, leaving rg null. Resolved parameters get the
                    // output picture and carry the Range in Tag; others get the parameter picture
                    // and a null Tag.
                    try { rg = _Range.Application.Range[_Params[iRange], Type.Missing]; }
                    catch { }
                    string pict = rg != null ? PictOutput : PictStatParam;
                    tnReference.Nodes.Add(_Params[iRange], _Params[iRange], pict, pict).Tag = rg;
                }
            }
        }

        /// <summary>
        /// Adds references to a statistic when it is expanded in the ResourcePanel
        /// </summary>
        /// <param name="tnThis">The node being expanded.</param>
        public void IncrementalPopulate(TreeNode tnThis)
        {
            // _Statistics is set once, so an expanded node is not rebuilt; Collection returns null
            // until this has run.
            if (!HasChildren || _Statistics != null) // don't refresh if we don't need to
                return;
            // The saved cursor is restored in finally, so the wait cursor is cleared whether
            // loading ends normally or by exception.
            Microsoft.Office.Interop.Excel.XlMousePointer nCursor = Global.Application.Cursor;
            try
            {
                Global.Application.Cursor = XlMousePointer.xlWait;
                _Statistics = new List<RiskStatistic>();
                int nCount = _Range.Cells.Count;
                Dictionary<string, bool> dMap = new Dictionary<string, bool>();
                // Cells are visited by 1-based index. A cell inside an array formula is replaced
                // by the whole array, and the dictionary keyed by its external address keeps each
                // array once: a 5-cell range holding one 3-cell array yields 1 + 2 = 3 statistics.
                for (int ix = 1; ix <= nCount; ix++)
                {
                    Microsoft.Office.Interop.Excel.Range rangeChild = (Microsoft.Office.Interop.Excel.Range)_Range[ix, Type.Missing];
                    if ((bool)rangeChild.HasArray)
                    {
                        rangeChild = rangeChild.CurrentArray;
                        string strRange = rangeChild.Address[true, true, XlReferenceStyle.xlA1, true, Type.Missing];
                        if (dMap.ContainsKey(strRange))
                            continue;
                        dMap[strRange] = true;
                    }
                    // A cell with no formula makes the constructor throw; that cell is skipped so
                    // the other statistics are still added to the tree.
                    try { _Statistics.Add(new RiskStatistic(rangeChild)); }
                    catch (System.ApplicationException) { }
                }
                for (int ix = 0; ix < _Statistics.Count; ix++)
                    _Statistics[ix].PopulateTreeView(tnThis);
                // The placeholder was added before any statistic nodes, so it is still at index 0.
                tnThis.Nodes.RemoveAt(0);   // remove the dummy node
            }
            catch { }
            finally { Global.Application.Cursor = nCursor; }
        }
    }
}
