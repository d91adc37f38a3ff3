/*
 * Builds correlation matrices for a workbook from the cells whose formulas call the correlation
 * and copula functions. Cells come either from the problem's list of correlation ranges (the
 * problem constructor) or from a sheet-by-sheet search of formulas (ParseCorrelations). Both
 * routes run one parse session: ParseStart creates _parser and _corrEntries, each ParseCorrelation
 * adds a cell's entries under a grouping key, and ParseEnd turns each key into a CorrelationMatrix
 * or offers to strip a broken range. ParseCorrelation is only valid between ParseStart and
 * ParseEnd, because ParseEnd nulls both session fields. The finished list is then searched by
 * address or instance name and rendered as ribbon menu XML and as a tree.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using RiskSolver.Correlations;
using System.Windows.Forms;

namespace RiskSolver.SimModel
{
    /// <summary>
    /// Enumerating this object walks _Matrices in the order ParseEnd created them, which is the
    /// order every lookup below tests them in.
    /// </summary>
    class CorrelationCollection : ResourcesHolder
    {
        private Excel._Workbook _Workbook;
        private List<CorrelationMatrix> _Matrices = new List<CorrelationMatrix>();
        #region // Errors in parsing
        private List<string> _ParseErrors = new List<string>();
        #endregion
        /// <summary>
        /// Stored lowercased because IsCorrelation lowers the formula before a plain substring
        /// test, so the match ignores case.
        /// </summary>
        static private string[] _strCorrFuncs = new string[] {
            "PsiCorrMatrix".ToLower()
            , "PsiCorrDepen".ToLower()
            , "PsiCorrIndep".ToLower()
            , "PsiCopulaGauss".ToLower()
            , "PsiCopulaStudent".ToLower()
        };
        /// <summary>
        /// Leaves _Workbook null, so the address-based lookups fail inside their try blocks and
        /// return false or null.
        /// </summary>
        public CorrelationCollection()
        {
        }
        public CorrelationCollection(Excel._Workbook Workbook)
        {
            _Workbook = Workbook;
        }
        /// <summary>
        /// Runs a full parse session over the ranges listed for the problem, replacing any earlier
        /// matrices and errors.
        /// </summary>
        public CorrelationCollection(
            RSE.Problem problem 
            , Excel._Workbook Workbook)
        {
            _Matrices = new List<CorrelationMatrix>();
            _ParseErrors = new List<string>();
            _Workbook = Workbook;
            ParseStart();
            object[] objectRanges = Global.RiskUtils.GetCorrelations(problem);
            if (objectRanges != null)
            {
                for (int i = 0; i < objectRanges.Length; ++i)
                {
                    // Each listed address is resolved through Global.Application rather than
                    // _Workbook, so it must resolve in the running Excel instance.
                    Excel.Range range = Global.Application.get_Range((string)(objectRanges[i].ToString()), Type.Missing);
                    // Cells is 1-based, so k runs from 1 to the cell count captured once in j;
                    // each cell is parsed on its own.
                    for (int j = range.Cells.Count, k = 1; k <= j; ++k)
                    {
                        ParseCorrelation((Excel.Range)range.Cells[k]);
                    }
                }
            }
            ParseEnd();
        }
        public Excel._Workbook Workbook
        {
            get
            {
                return _Workbook;
            }
        }
        public List<string> Errors
        {
            get
            {
                return _ParseErrors;
            }
        }
        #region // IsCorrelation(...) + _Workbook.XX() + CorrelationCollection.XX()
        /// <summary>
        /// Accepts a single cell only; a multi-cell range is rejected before Formula is read as a
        /// string.
        /// </summary>
        public static bool IsCorrelation(Excel.Range range)
        {
            if (range.Rows.Count != 1 || range.Columns.Count != 1)
                return false;
            string strFormula = ((string)range.Formula).ToLower();
            // A non-empty formula without a leading '=' is a constant and never counts; an empty
            // cell passes this check but then matches no function name.
            if (strFormula != "" && strFormula[0] != '=')
                return false;
            foreach (string strCorrFunc in _strCorrFuncs)
            {
                if (strFormula.Contains(strCorrFunc))
                    return true;
            }
            return false;
        }
        public bool IsCorrelation(string strAddress)
        {
            try
            {
                return IsCorrelation(_Workbook.Application.get_Range(strAddress));
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Both conditions must hold: the range must be one of the matrix's titles, and the
        /// instance name must match exactly and case-sensitively.
        /// </summary>
        public CorrelationMatrix FindMatrixByTitle(Excel.Range range, string strName)
        {
            foreach (CorrelationMatrix matrix in this)
            {
                if (matrix.FindTitle(range) >= 0 && 0 == String.Compare(strName, matrix.InstanceName))
                {
                    return matrix;
                }
            }
            return null;
        }
        public CorrelationMatrix FindMatrixByTitle(string strAddress, string strName)
        {
            try
            {
                return FindMatrixByTitle(_Workbook.Application.get_Range(strAddress), strName);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// An unnamed matrix matches on its full external address, for example
        /// "[Book1]Sheet1!$A$1:$C$3", against the requested range; a named matrix matches on its
        /// name instead, compared without case.
        /// </summary>
        public CorrelationMatrix FindMatrix(Excel.Range range, string strName)
        {
            // get the range of interest, in normalized form:
            string strRange = range.get_Address(true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing);
            if (strName != "")
            {
                // if name of range used, convert to text = address form as is how we store matrices:
                try
                {
                    // If the name resolves as a range it becomes a local A1 address, so it can
                    // equal a matrix instance name that resolves the same way; if not, the raw
                    // text is kept and compared as text.
                    strName = Global.Application.get_Range(strName).get_AddressLocal(
                        Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1
                        , Type.Missing, Type.Missing);
                }
                catch
                {
                }
            }
            // find a matrix covering that range:
            foreach (CorrelationMatrix matrix in this)
            {
                // get range of matrix in same form:
                string strRangeMatrix = matrix.Range.get_Address(true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing);
                // Quotes and spaces are trimmed the same way the string overload trims strName, so
                // a stored "\"Grp\"" and a passed Grp compare equal.
                string strMatrix = matrix.InstanceName.Trim(new char[]{'"',' '});
                if (strMatrix != "")
                {
                    try
                    {
                        strMatrix = Global.Application.get_Range(strMatrix).get_AddressLocal(
                            Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1
                            , Type.Missing, Type.Missing);
                    }
                    catch
                    {
                    }
                }
                // check if match:
                if ((strMatrix == "" && strRange == strRangeMatrix)
                    || (strMatrix != "" && 0 == String.Compare(
                            strName
                            , strMatrix, true))
                    )
                {
                    return matrix;
                }
                // if not, perhaps this is Archimedean copula:
                if (strMatrix == "" && matrix.CorrType == CorrelationType.ArchimedeanCopula)
                {
                    // start from the end, we can have different distributions for which
                    // archimedean first uncertain cell is picked up as instance name
                    // so start with the last (titles are SUPLED, we need only one of them)
                    for (int j = matrix.Titles.Count - 1; j >= 0; --j)
                    {
                        strRangeMatrix = matrix.Titles[j].get_Address(true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing);
                        if (strRange == strRangeMatrix)
                        {
                            return matrix;
                        }
                    }
                }
            }
            return null;
        }
        public CorrelationMatrix FindMatrix(string strAddress, string strName)
        {
            try
            {
                // For example a name passed as "\"Grp\"" is searched as Grp.
                return FindMatrix(_Workbook.Application.get_Range(strAddress), strName.Trim(new char[] { '"', ' ' }));
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
        #region // ParseCorrelations()
        /// <summary>
        /// Clears earlier results and opens a new session; the parser and entry dictionary are
        /// created only here.
        /// </summary>
        public void ParseStart()
        {
            _Matrices.Clear();
            _ParseErrors.Clear();
            _parser = new Parser();
            _corrEntries = new Dictionary<string, List<Parser.CorrEntry>>();
        }

        /// <summary>
        /// The parser adds this cell's entries to _corrEntries by reference; a failure records a
        /// message naming the range but does not end the session.
        /// </summary>
        public bool ParseCorrelation(Excel.Range range)
        {
            if (!_parser.ParseCorrelation(range, ref _corrEntries))
            {
                string rng = range.get_Address(true, true, Excel.XlReferenceStyle.xlA1,
                    true, Type.Missing);
                _ParseErrors.Add("Error while parsing address " + Global.ResourceLocator.GetRangeName(rng) 
                    + ".");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only if no cell failed to parse; each key in _corrEntries becomes at most
        /// one matrix.
        /// </summary>
        public bool ParseEnd()
        {
            foreach (string key in _corrEntries.Keys)
            {
                string group, rangeName;
                // The key packs a group name and a range name; a range name of Copula, compared
                // without case, means no table range, and the range is taken from the first entry
                // further down.
                Parser.CorrNameRangeFromKey(key, out group, out rangeName);
                Excel.Range range = null;
                if (0 != string.Compare(rangeName, "Copula", true))
                {
                    try
                    {
                        // Resolving through _Workbook.Application lets a bad or deleted reference
                        // throw, which leads to the repair prompt.
                        range = _Workbook.Application.get_Range(rangeName);
                    }
                    catch
                    {
                        // reset input cells for broken correlation parameters
                        DialogResult dlgRes = Global.ShowError(
                            "Invalid table range: " + rangeName + "\r\nDelete affected input cells?", 
                            MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                        if (dlgRes == DialogResult.Yes)
                        {
                            try
                            {
                                // On Yes every entry under this key has its reference cut out of
                                // its cell's formula, and any failure is shown to the user instead
                                // of stopping the session.
                                foreach (Parser.CorrEntry corrEntry in _corrEntries[key])
                                {
                                    Excel.Range rng = corrEntry.Position;
                                    string formula = rng.Formula.ToString();

                                    // With Position 5 and Length 3, the kept text is characters 0
                                    // to 3 plus everything from 9 on, so characters 4 to 8 (Length
                                    // plus two) are removed.
                                    string newFormula = formula.Substring(0, corrEntry.PosInForm.Position - 1);
                                    newFormula += formula.Substring(corrEntry.PosInForm.Position 
                                        + corrEntry.PosInForm.Length + 1);

                                    Global.SetFormula(rng, newFormula);
                                }

                            }
                            catch (Exception e)
                            {
                                Global.ShowError(e);
                            }

                        }
                        // A key with an unresolved range never becomes a matrix, whether or not
                        // the formulas were changed.
                        continue;
                    }

                }

                // The list is filled with one null per entry first, so entries can be written
                // straight to their own index in any order.
                List<Excel.Range> ranges = new List<Excel.Range>();
                List<Parser.CorrEntry> corrEntries = _corrEntries[key];
                int i;
                for (i = corrEntries.Count - 1; i >= 0; --i)
                {
                    ranges.Add(null);
                }
                CorrelationType corrType = CorrelationType.RankCorrelation;
                ArchimedeanType archType = ArchimedeanType.Clayton;
                Reflex reflex = Reflex.None;
                int currentInputCell = 0;
                double freedom = 0;
                List<int> processedIndexes = new List<int>();
                foreach (Parser.CorrEntry corrEntry in corrEntries)
                {
                    // if input cell is group
                    if (corrEntry.Index != -1)
                    {
                        // An entry with an explicit Index goes to that slot; entries with Index -1
                        // take slots 0, 1, 2 in arrival order.
                        ranges[corrEntry.Index] = corrEntry.Position;
                        // check if already exists
                        if (-1 != processedIndexes.IndexOf(corrEntry.Index))
                        {
                            // Two entries claiming the same slot abort the whole ParseEnd with
                            // this exception, which reaches the caller; no later key is processed.
                            throw new System.ApplicationException("There are multiple groups of uncertain variables that use the same correlation matrix "
                                + Global.ResourceLocator.GetRangeName(range.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false, Type.Missing))
                                + ".\r\nPlease add an instance name to group input distributions in matrices using the same range.");
                        }
                        processedIndexes.Add(corrEntry.Index);
                    }
                    else
                    {
                        ranges[currentInputCell++] = corrEntry.Position;
                    }
                    // These settings are overwritten by each entry, so the matrix takes the type,
                    // Archimedean type, degrees of freedom and reflection of the last entry in the
                    // list.
                    corrType = corrEntry._nCorrType;
                    archType = corrEntry._nArchType;
                    freedom = corrEntry._fFreedom;
                    reflex = corrEntry._nReflex;
                    // Only a Copula key reaches this point with range still null; its range is
                    // resolved once, from the first entry's own range text.
                    if (range == null)
                    {
                        range = _Workbook.Application.get_Range(corrEntry._strRange);
                    }
                }

                _Matrices.Add(new CorrelationMatrix(
                    range
                    , ranges
                    , group
                    , corrType
                    , archType
                    , freedom
                    , reflex));
            }
            // Ends the session, so another ParseCorrelation call needs a new ParseStart first.
            _parser = null;
            _corrEntries = null;
            return _ParseErrors.Count == 0;
        }
        #endregion        
        #region // Menu
        /// <summary>
        /// Builds customUI menu XML: an outer menu holding one submenu per worksheet that owns a
        /// matrix, each listing the MenuXML of that sheet's matrices.
        /// </summary>
        public string MenuXML
        {
            get
            {
                string xml = 
@"<menu xmlns=""http://schemas.microsoft.com/office/2006/01/customui""> 
";
                Dictionary<string, string> worksheets = new Dictionary<string,string>();
                int i, n = 0, k;
                for (i = 0; i < Count; ++i)
                {
                    // Deduplicates sheet names so each worksheet gets exactly one submenu, even
                    // when it holds several matrices.
                    string str = this[i].Range.Worksheet.Name;
                    if (!worksheets.ContainsKey(str))
                    {
                        worksheets[str] = str;
                        ++n;
                    }
                }
                k = 1;
                foreach (string str in worksheets.Values)
                {
                    // Submenu ids are WKSID_1, WKSID_2 and so on, numbered in the order the
                    // dictionary hands back the sheet names.
                    string key = "WKSID_" + k.ToString();
                    xml += @"<menu id=""" + key
                        + @""" label =""" + System.Security.SecurityElement.Escape(str)
                        + @"""> 
";
                    // Each sheet rescans the whole list, so matrices keep their parse order inside
                    // a submenu.
                    for (i = 0; i < Count; ++i)
                    {
                        if (this[i].Range.Worksheet.Name == str)
                        {
                            xml += this[i].MenuXML;
                        }
                    }
                    xml += @"</menu> 
";
                    k++;
                }
                xml += @"</menu> 
";
                return xml;
            }
        }
        #endregion
        #region // TreeView and ImageList
        /// <summary>
        /// Rebuilds the tree from scratch, with one root per sheet name tagged with its worksheet,
        /// and lets each matrix add its own child nodes.
        /// </summary>
        public void PopulateTreeView(System.Windows.Forms.TreeView tv)
        {
            tv.Nodes.Clear();
            Dictionary<string, TreeNode> hash = new Dictionary<string, TreeNode>();
            tv.ImageList = ImgListCorrelations;
            for (int i = 0; i < Count; ++i)
            {
                // Roots are keyed by the matrix's WksName, while MenuXML groups by
                // Range.Worksheet.Name.
                string str = this[i].WksName;
                if (!hash.ContainsKey(str))
                {
                    hash[str] = tv.Nodes.Add(str, str, "Worksheet.bmp", "Worksheet.bmp");
                    hash[str].Tag = this[i].Range.Worksheet;
                }
                this[i].PopulateTreeView(hash[str]);
            }
            // With a single worksheet the only root is expanded at once.
            if (tv.Nodes.Count == 1)
            {
                tv.Nodes[0].Expand();
            }
        }
        #endregion
        #region // Parse rank correlation matrices
        private Parser _parser;
        private Dictionary<string, List<Parser.CorrEntry>> _corrEntries;

        /// <summary>
        /// Searches every worksheet's formulas for the correlation functions with screen updating
        /// off, then builds matrices from what was found.
        /// </summary>
        public bool ParseCorrelations()
        {
            bool old_scr_update = Global.Application.ScreenUpdating;
            Excel.Worksheet last_worksheet = null;
            ParseStart();
            try
            {
                // The sheet active before the search is reactivated at the end, because each
                // worksheet is activated in turn during the search.
                last_worksheet = (Excel.Worksheet)Global.Application.ActiveSheet;
                Global.Application.ScreenUpdating = false;
                foreach (Excel._Worksheet worksheet in _Workbook.Worksheets)
                {
                    worksheet.Activate();
                    // The search starts after cell A1 and FindNext wraps around the sheet, so A1
                    // is reached last rather than first.
                    Excel.Range range = worksheet.Cells.Find("Psi*", worksheet.Cells.get__Default(1, Type.Missing),
                        Excel.XlFindLookIn.xlFormulas, Type.Missing, Type.Missing, Excel.XlSearchDirection.xlNext,
                        Type.Missing, Type.Missing, Type.Missing);
                    string first_range = "";
                    while (range != null)
                    {
                        string rng = range.get_Address(true, true, Excel.XlReferenceStyle.xlA1,
                                    true, Type.Missing);
                        // Find keeps returning to the first hit after wrapping, so seeing that
                        // first address again ends the loop for this sheet.
                        if (rng == first_range) break;
                        if (first_range == "") first_range = rng;
                        string highlight = range.Formula.ToString();
                        // This test is case-sensitive, unlike IsCorrelation, and PsiCopula also
                        // covers the Gaussian and Student copula names.
                        if (highlight.Contains("PsiCorrMatrix") ||
                            highlight.Contains("PsiCopulaGauss") ||
                            highlight.Contains("PsiCopulaStudent") ||
                            highlight.Contains("PsiCopula"))
                        {
                            ParseCorrelation(range);
                        }
                        range = worksheet.Cells.FindNext(range);
                    }
                }
            }
            catch (Exception e)
            {
                _ParseErrors.Add("Error while searching worksheets: " + e.Message);
            }
            finally
            {
                // Screen updating is restored even if the search throws; such exceptions are
                // recorded as parse errors, and ParseEnd below still builds matrices from whatever
                // was collected.
                Global.Application.ScreenUpdating = old_scr_update;                
                if (last_worksheet != null)
                {
                    try
                    {
                        last_worksheet.Activate();
                    }
                    catch (Exception e)
                    {
                        _ParseErrors.Add("Error while searching worksheets: " + e.Message);
                    }
                }
            }
            return ParseEnd();
        }
        #endregion
        #region // IList<CorrelationMatrix>, utility functions
        public int IndexOf(CorrelationMatrix item)
        {
            return _Matrices.IndexOf(item);
        }
        public void Insert(int index, CorrelationMatrix item)
        {
            _Matrices.Insert(index, item);
        }
        public void RemoveAt(int index)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        public CorrelationMatrix this[int index]
        {
            get
            {
                return _Matrices[index];
            }
            set
            {
                throw new System.Exception("The method or operation is not implemented.");
            }
        }

        /// <summary>
        /// Compares non-external addresses, which carry no sheet or workbook, so with matrices at
        /// the same cells on two sheets the first one found is returned.
        /// </summary>
        public CorrelationMatrix this[string strAddress]
        {
            get
            {
                string rangeName = Global.Application.get_Range(strAddress).get_Address(true, true, Excel.XlReferenceStyle.xlA1, false, Type.Missing);
                foreach (CorrelationMatrix item in this)
                {
                    if (item.Range.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false, Type.Missing) == rangeName)
                    {
                        return item;
                    }
                }
                // A lookup with no match throws rather than returning null, unlike FindMatrix.
                throw new System.Exception("Cannot find the correlation matrix.");
            }
        }
        public void Add(CorrelationMatrix item)
        {
            _Matrices.Add(item);
        }
        public void Clear()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        public bool Contains(CorrelationMatrix item)
        {
            return _Matrices.Contains(item);
        }
        public void CopyTo(CorrelationMatrix[] array, int arrayIndex)
        {
            _Matrices.CopyTo(array, arrayIndex);
        }
        public int Count
        {
            get
            {
                return _Matrices.Count;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
        public bool Remove(CorrelationMatrix item)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Hands out the underlying list's enumerator, so adding or inserting matrices while a
        /// foreach is running makes the enumerator throw.
        /// </summary>
        public IEnumerator<CorrelationMatrix> GetEnumerator()
        {
            return _Matrices.GetEnumerator();
        }
        #endregion
    }
}
