/*
 * Links a set of uncertain input cells, called titles, through one correlation matrix or copula.
 * The link is either a square block on the sheet or, when there is no block, in-memory caches of
 * values and pair weights. CreateNew and Init check the shape, can write header labels, and fill
 * blank matrix cells with 1, 0 or mirror formulas. They then rewrite every title's distribution
 * formula so it carries a correlation argument naming the matrix and the title's position.
 * InsertTitles, DeleteTitle and DeleteAllTitles resize the block, re-index or strip those
 * arguments, and raise the address-changed events. The nested weight collection keeps per-pair
 * weights in cell comments, and tree-view helpers show the matrix with its titles.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;

using System.Windows.Forms;
using System.Drawing;

namespace RiskSolver.SimModel
{
    /// <summary>
    /// A matrix built by a constructor only records its arguments. One built by CreateNew or Init
    /// also writes the sheet and the title formulas.
    /// </summary>
    class CorrelationMatrix
    {

        /// <summary>
        /// Image keys for the tree nodes made in PopulateTreeView and PopulateChildren: one for a
        /// matrix node and one for each title node.
        /// </summary>
        public const string strWorksheet = "Worksheet.bmp";
        public const string strCorrelation = "Correlation.bmp";
        public const string strDistribution = "Distribution.bmp";

        /// <summary>
        /// MatEquals trims these from both ends of an instance name that has no sheet qualifier
        /// before trying to resolve it as a range.
        /// </summary>
        private static readonly char[] strTrimmedChars = new char[] { '"', '\'', ' ' };

        /// <summary>
        /// When true, setting an Archimedean parameter through the indexer updates FreeDom and
        /// raises ParamChanged but leaves the title formulas untouched.
        /// </summary>
        bool _bRestructureMode;
        /// <summary>
        /// When true, DeleteAllTitles clears the titles without raising OnAddressChanged.
        /// </summary>
        bool _bStopEvents;

        /// <summary>
        /// Every other constructor chains here, so the title list and the weight collection exist
        /// from the start. The weight collection keeps a back reference to this matrix and reads
        /// its Range on each access.
        /// </summary>
        public CorrelationMatrix()
        {
            _Titles = new List<Excel.Range>();
            _corrWeights = new CorrWeightTypeCollection(this);
        }

        /// <summary>
        /// Same as the default constructor, but it sets restructure mode, so later Archimedean
        /// parameter edits skip the formula rewrite.
        /// </summary>
        public CorrelationMatrix(bool bRestructureMode) : this()
        {
            _bRestructureMode = bRestructureMode;
        }

        /// <summary>
        /// Two matrices match only if their types match. Archimedean copulas have no range and are
        /// matched by instance name with double quotes stripped. All other types are matched by the
        /// external absolute A1 address of their range.
        /// </summary>
        public bool MEquals(CorrelationMatrix cm)
        {
            if (CorrType != cm.CorrType)
                return false;
            if (CorrType == Correlations.CorrelationType.ArchimedeanCopula)
            {
                string strInstance = InstanceName.Trim('"');
                string strInstCm = cm.InstanceName.Trim('"');
                return strInstance == strInstCm;
            }
            else
            {
                // The external form includes the workbook and sheet, so equal cell blocks on
                // different sheets or workbooks do not match.
                string s1 = Range.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                string s2 = cm.Range.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                return s1 == s2;
            }
        }

        /// <summary>
        /// Unlike Init, this stores the arguments without writing anything to the sheet. The shape
        /// check runs first and throws before any field is set; copulas skip it because they have
        /// no square block.
        /// </summary>
        public CorrelationMatrix(Excel.Range Range, List<Excel.Range> Titles, String strInstanceName, Correlations.CorrelationType nCorrType, Correlations.ArchimedeanType nArchType, double fFreedom, Correlations.Reflex nReflex) : this()
		{
			if (nCorrType != Correlations.CorrelationType.ArchimedeanCopula)
				Validate(Range, Titles);
			_strInstanceName = strInstanceName;
            _nCorrType = nCorrType;
            _nArchType = nArchType;
            _fFreedom = fFreedom;
			_nReflex = nReflex;


            _Range = Range;
            _Titles = Titles;
            
		}

        /// <summary>
        /// The chain runs through the eight-argument constructor into the seven-argument one, so
        /// both flags are set after the matrix fields.
        /// </summary>
        public CorrelationMatrix(Excel.Range Range, List<Excel.Range> Titles, String strInstanceName, Correlations.CorrelationType nCorrType, Correlations.ArchimedeanType nArchType, double fFreedom, Correlations.Reflex nReflex, bool bRestructureMode, bool bStopEvents) : this(Range, Titles, strInstanceName, nCorrType, nArchType, fFreedom, nReflex, bRestructureMode)
        {
            _bStopEvents = bStopEvents;
        }

        public CorrelationMatrix(Excel.Range Range, List<Excel.Range> Titles, String strInstanceName, Correlations.CorrelationType nCorrType, Correlations.ArchimedeanType nArchType, double fFreedom, Correlations.Reflex nReflex, bool bRestructureMode) : this(Range, Titles, strInstanceName, nCorrType, nArchType, fFreedom, nReflex)
        {
            _bRestructureMode = bRestructureMode;            
        }

        /// <summary>
        /// Element values for a matrix with no range, keyed by MakeCacheKey on zero-based row and
        /// column. The indexer setter fills it, and Init copies its upper-triangle entries onto a
        /// range.
        /// </summary>
        private Dictionary<uint, double> _cachedValues = new Dictionary<uint, double>();
        public Dictionary<uint, double> CachedValues
        {
            get { return _cachedValues; }
        }

        /// <summary>
        /// Needs MEquals to hold first. An empty instance name on either side counts as a match.
        /// Names without a sheet qualifier are trimmed of quotes and spaces, and then both are
        /// resolved through the application to an A1 address, so a defined name and the address it
        /// points to compare equal.
        /// </summary>
        public bool MatEquals(CorrelationMatrix mat)
        {
            if (MEquals(mat))
            {
                string strInstanceName1 = InstanceName;
                string strInstanceName2 = mat.InstanceName;
                if (strInstanceName1 == "" || strInstanceName2 == "")
                    return true;
                
                if (!strInstanceName1.Contains("!"))
					strInstanceName1 = strInstanceName1.Trim(strTrimmedChars);
                if (!strInstanceName2.Contains("!"))
					strInstanceName2 = strInstanceName2.Trim(strTrimmedChars);
                // A name that cannot be resolved as a range, such as a plain text label, throws
                // here and is compared in its trimmed text form.
                try
                {
                    strInstanceName1 = Global.Application.Range[strInstanceName1, Type.Missing].Address[Type.Missing, Type.Missing,
                        Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                    strInstanceName2 = Global.Application.Range[strInstanceName2, Type.Missing].Address[Type.Missing, Type.Missing,
                        Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                }
                catch { }
                // String.Compare with no options is case-sensitive, so names that differ only in
                // letter case do not match unless both resolved to the same address.
                return String.Compare(strInstanceName1, strInstanceName2) == 0;
            }
            return false;
        }

        /// <summary>
        /// The column goes into the upper 16 bits and the row into the lower 16. For example, r=2
        /// and c=3 give 3&lt;&lt;16 + 2 = 196610. Row and column must lie in 0..65535 for the key
        /// to decode back unchanged.
        /// </summary>
        public static uint MakeCacheKey(int r, int c)
        {
            return (uint)((c << 16) + r);
        }
        /// <summary>
        /// Inverse of MakeCacheKey: 196610 decodes to r=2 and c=3.
        /// </summary>
        public static void DecodeCacheKey(uint v, out int r, out int c)
        {
            r = (int)(v & 0xFFFF);
            c = (int)((v >> 16) & 0xFFFF);
        }
        /// <summary>
        /// Overwrites any earlier value for the same zero-based row and column.
        /// </summary>
        void SetCacheValue(int r, int c, double fVal)
        {
            _cachedValues[MakeCacheKey(r, c)] = fVal;
        }
        /// <summary>
        /// Archimedean copulas keep no cached values. They ask the GetCellValue handler instead and
        /// return 0 if nobody has subscribed. Other types return 0 for a position that was never
        /// stored.
        /// </summary>
        double GetCacheValue(int r, int c)
        {
            if (CorrType == Correlations.CorrelationType.ArchimedeanCopula)
            {
                if (GetCellValue != null)
                    return GetCellValue(r, c);
                return 0;
            }
            double v = 0;
            if (!_cachedValues.TryGetValue(MakeCacheKey(r, c), out v))
                return 0;
            return v;
        }

        /// <summary>
        /// The name argument added to the correlation functions. It may be a quoted text literal, a
        /// defined name or a cell reference, and VisibleName evaluates it to get a display label.
        /// </summary>
        String _strInstanceName = "";
        Correlations.CorrelationType _nCorrType;
        Correlations.ArchimedeanType _nArchType;
        /// <summary>
        /// Degrees of freedom for the Student copula and the parameter for the Archimedean copula.
        /// Archimedean copulas also return it as the value of every indexer position.
        /// </summary>
        double _fFreedom = 1.0f;
		Correlations.Reflex _nReflex;

        public String InstanceName { get { return _strInstanceName; } set { _strInstanceName = value; } }
        public Correlations.CorrelationType CorrType { get { return _nCorrType; } set { _nCorrType = value; } }
        public Correlations.ArchimedeanType ArchType { get { return _nArchType; } set { _nArchType = value; } }
        public double FreeDom { get { return _fFreedom; } set { _fFreedom = value; } }
		public Correlations.Reflex Reflex { get { return _nReflex; } set { _nReflex = value; } }

        /// <summary>
        /// Tree-view label. An unnamed Archimedean copula shows "Copula". Otherwise the instance
        /// name is evaluated: a range result gives the text of its first cell, and any other result
        /// gives its text. The range label is appended in brackets when both parts are present; for
        /// example, a name evaluating to Returns becomes "Returns [label]". With no name, only the
        /// range label is returned.
        /// </summary>
        public String VisibleName
        {
            get
            {
                if (CorrType == Correlations.CorrelationType.ArchimedeanCopula && _strInstanceName == "")
                {
                    return "Copula";
                }
                // Copulas, and matrices held only in the caches, have no block, so their range part
                // stays empty and only the evaluated name is shown.
                String strRange = (CorrType != Correlations.CorrelationType.ArchimedeanCopula && _Range != null) ? Global.ResourceLocator.GetRangeName(_Range.Address[true, true]) : "";
                if (_strInstanceName != "")
                {
                    String str = _strInstanceName;
                    try
                    {
                        object obj = Global.Application.Evaluate("=" + str);
                        // An error result, or an exception from Evaluate, leaves the raw instance
                        // name as the label.
                        if (!Global.IsOLEError(obj))
                        {
                            if (obj is Excel.Range)
                            {
                                // An unqualified name is evaluated again as 'Sheet'!name against
                                // the sheet holding the matrix, so the value comes from that
                                // sheet.
                                if (!str.Contains("!") && _Range != null)
                                {
                                    obj = Global.Application.Evaluate("='" + _Range.Worksheet.Name + "'!" + str);
                                    if (obj is Excel.Range)
                                    {
                                        object v = ((Excel.Range)obj).Cells[1, 1].Value2;
                                        if (v == null)
                                            str = "";
                                        else
                                            str = v.ToString();
                                    }
                                    else
                                        str = obj.ToString();
                                }
                                else
                                {
                                    obj = ((Excel.Range)obj).Cells[1, 1].Value2;
                                    if (obj != null)
                                        str = obj.ToString();
                                    else
                                        str = "";
                                }
                            }
                            else
                                str = obj.ToString();
                        }
                    }
                    catch { }
                    if (str != "" && strRange != "")
                    {
                        str = str + " [" + strRange + "]";
                    }
                    return str;
                }
                return strRange;
            }
        }

        /// <summary>
        /// Convenience overload with no cached values, no weights and no distribution indexes.
        /// Existing correlation arguments are found by parsing each title formula.
        /// </summary>
        public void Init(Excel.Range Range, List<Excel.Range> Titles, bool bWriteTitles, String strName, Correlations.CorrelationType corrType, Correlations.ArchimedeanType archType, double freedom, Correlations.Reflex reflex)
        {
            Init(Range, Titles, null, null, bWriteTitles, strName, corrType, archType, freedom, reflex, null);
        }
        /// <summary>
        /// The steps run in this order: check the shape, switch off screen updating and automatic
        /// calculation, write labels and blank cells, rewrite every title formula, copy weights as
        /// comments, then restore the application state. After that the fields are set and cached
        /// values are copied in. Errors are shown through ShowError rather than thrown, so the
        /// fields are assigned even when the sheet work stopped partway.
        /// </summary>
        public void Init(Excel.Range Range, List<Excel.Range> Titles, Dictionary<uint, double> cachedValues, CorrelationMatrix.CorrWeightTypeCollection corrWeights, bool bWriteTitles, String strName, Correlations.CorrelationType corrType, Correlations.ArchimedeanType archType, double freedom, Correlations.Reflex reflex, List<int> distIndexes = null)
        {
			using (new RiskSolver.RSPStopMenu(false))
			{
				if (corrType != Correlations.CorrelationType.ArchimedeanCopula)
					Validate(Range, Titles);
				// Saved so the finally block can put back whatever the user had, not just the
				// defaults.
				bool bScreenUpdating = Global.Application.ScreenUpdating;
				Excel.XlCalculation nCalc = Global.Application.Calculation;
				try
				{
					Global.Application.ScreenUpdating = false;
					Global.Application.Calculation = Excel.XlCalculation.xlCalculationManual;
					Excel.Worksheet wks = Range != null ? Range.Worksheet : null;
					if (corrType != Correlations.CorrelationType.ArchimedeanCopula)
					{
						// With labels requested, the passed Range starts at the header corner.
						// Labels go along its top row and left column, and the matrix itself is
						// the same-sized block one row down and one column right. Validate has
						// already checked the passed Range against the title count.
						if (bWriteTitles)
						{
							// The corner cell gets "Correlations" only if it is empty, so existing
							// user text is kept.
							Excel.Range rngCell = wks.Cells[Range.Row, Range.Column];
							object vCellVal = rngCell.Value2;					
							if (vCellVal == null || vCellVal.ToString() == "")
							{
								rngCell.Formula = "Correlations";
								rngCell.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
							}
							for (int i = Range.Rows.Count; i >= 1; i--)
							{
								rngCell = wks.Cells[Range.Row, Range.Column + i];
								vCellVal = rngCell.Value2;
								// Label choice: the distribution name is used unless the
								// sheet-relative range name is longer and ends with it. For
								// example, a distribution name of Sales and a range name of
								// Sheet2!Sales keep Sheet2!Sales, while an unrelated or shorter
								// range name falls back to Sales.
								string strAddr = Titles[i - 1].Address[true, true, Global.Application.ReferenceStyle, true];
								string strDist = Global.ResourceLocator.GetDistName(strAddr);
								strAddr = Global.ResourceLocator.GetRangeName(strAddr, wks);
								if (strAddr != strDist)
								{
									if (strAddr.Length < strDist.Length)
										strAddr = strDist;
									else if (strAddr.Length > strDist.Length)
									{
										if (strAddr.Substring(strAddr.Length - strDist.Length) != strDist)
											strAddr = strDist;
									}
									else
										strAddr = strDist;
								}
								// Only empty label cells are written, but every label is centred.
								if (vCellVal == null || vCellVal.ToString() == "")
								{
									rngCell.Formula = strAddr;
								}
								rngCell.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
								rngCell = wks.Cells[Range.Row + i, Range.Column];
								vCellVal = rngCell.Value2;
								if (vCellVal == null || vCellVal.ToString() == "")
								{
									rngCell.Formula = strAddr;
								}
								rngCell.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
							}
							// Shifts the block down and right by one. For example, A1:C3 with
							// three titles gets labels in B1:D1 and A2:A4, and the matrix becomes
							// B2:D4.
							Range = Global.Application.Range[wks.Cells[Range.Row + 1, Range.Column + 1],
                                wks.Cells[Range.Row + Range.Rows.Count, Range.Column + Range.Columns.Count]];
						}
						// Only empty cells are filled. The diagonal gets 1 and the upper triangle
						// gets 0. A lower cell gets a formula pointing at its transposed upper
						// cell, so in B2:D4 cell B4 gets "=$D$2" and always shows the same value
						// as the upper half.
						for (int i = Range.Rows.Count; i >= 1; i--)
						{
                            for (int j = Range.Columns.Count; j >= 1; j--)
							{
								object v = Range.Cells[i, j].Value2;
								if (v == null || v.ToString() == "")
								{
									if (i == j)
										Range.Cells[i, j].Value2 = 1;
									else if (j > i)
										Range.Cells[i, j].Value2 = 0;
									else
										Range.Cells[i, j].Formula = "=" + ((Excel.Range)Range.Cells[j, i]).get_AddressLocal(true, true, Global.Application.ReferenceStyle);
									Range.Cells[i, j].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
								}
							}
						}
					}
					// External absolute A1 address of the final matrix block. It is empty when
					// there is no Range, as for an Archimedean copula.
					String strInstance = Range != null ? Range.Address[true, true, Excel.XlReferenceStyle.xlA1, true] : "";
					// Each non-null title gets one argument text whose position index is i+1,
					// one-based. Null titles are skipped, but they still take an index position.
					for (int i = 0; i < Titles.Count; i++)
					{
						if (Titles[i] != null)
						{
							String strMatrParam, strFormula = Titles[i].Formula.ToString();
							// A named matrix passes the name, through Parser.GenName for the
							// title's sheet, as a third argument. The range label is resolved
							// relative to the title's own sheet.
							if (corrType == Correlations.CorrelationType.CorrelationMatrix)
							{
								if (strName == "")
									strMatrParam = "PsiCorrMatrix(" + Global.ResourceLocator.GetRangeName(strInstance, Titles[i].Worksheet) + ", " + (i + 1) + ")";
								else
									strMatrParam = "PsiCorrMatrix(" + Global.ResourceLocator.GetRangeName(strInstance, Titles[i].Worksheet) + ", " + (i + 1) + ", " + Parser.GenName(strName, Titles[i].Worksheet) + ")";
							}
							else if (corrType == Correlations.CorrelationType.GaussianCopula)
							{
								if (strName == "")
									strMatrParam = "PsiCopulaGauss(" + Global.ResourceLocator.GetRangeName(strInstance, Titles[i].Worksheet) + ", " + (i + 1) + ")";
								else
									strMatrParam = "PsiCopulaGauss(" + Global.ResourceLocator.GetRangeName(strInstance, Titles[i].Worksheet) + ", " + (i + 1) + ", " + Parser.GenName(strName, Titles[i].Worksheet) + ")";

							}
							else if (corrType == Correlations.CorrelationType.StudentCopula)
							{
								if (strName == "")
									strMatrParam = "PsiCopulaStudent(" + Global.ResourceLocator.GetRangeName(strInstance, Titles[i].Worksheet) + ", " + (i + 1) + ",";
								else
									strMatrParam = "PsiCopulaStudent(" + Global.ResourceLocator.GetRangeName(strInstance, Titles[i].Worksheet) + ", " + (i + 1) + ",";
								// Degrees of freedom follow the index after a bare comma. For
								// example, freedom 4 for the first title gives
								// "PsiCopulaStudent(label, 1,4)" before the optional name.
								strMatrParam += freedom.ToString();
								if (strName != "")
									strMatrParam += ", " + Parser.GenName(strName, Titles[i].Worksheet);
								strMatrParam += ")";
							}
							else if (corrType == Correlations.CorrelationType.ArchimedeanCopula)
							{
								// Any ArchimedeanType other than Frank or Clayton is written as
								// Gumbel.
								String strArch;
								switch (archType)
								{
									case Correlations.ArchimedeanType.Frank:
										strArch = "Frank";
										break;
									case Correlations.ArchimedeanType.Clayton:
										strArch = "Clayton";
										break;
									default:
										strArch = "Gumbel";
										break;
								}

								// The Archimedean argument carries the family, the parameter and
								// the Reflex value as an integer, but no range and no position
								// index. Every title therefore gets the same text apart from the
								// name form.
								if (strName == "")
									strMatrParam = "PsiCopula(\"" + strArch + "\", "
										+ freedom.ToString()
										+ ","
										 + (int)reflex + ")";
								else
									strMatrParam = "PsiCopula(\"" + strArch + "\", "
										+ freedom.ToString()
										+ ","
										+ (int)reflex
										+ ", " + Parser.GenName(strName, Titles[i].Worksheet) + ")";
							}
							else
								strMatrParam = "";

							// When the caller knows which distribution call in each formula to
							// target, distIndexes[i] selects it. Old correlation arguments are
							// stripped from that call and the new one is appended, skipping the
							// parse-and-insert path below.
							if (distIndexes != null)
							{
								int nDistIndex = distIndexes[i];
								string strFunc = Correlations.CorrelationsWeb.StripCorrArgs(strFormula, nDistIndex);
								string strNewFunc = Correlations.CorrelationsWeb.AddCorrArg(strFunc, nDistIndex, strMatrParam);
								// A null result from AddCorrArg is turned into an exception. The
								// outer catch shows it and stops processing the remaining titles.
								if (strNewFunc == null)
									throw new ApplicationException("Cannot add the correlation matrix to " + Titles[i].Address[true, true] + ".");
								try
								{
									Global.SetFormula(Titles[i], strNewFunc);
								}
								catch (Exception)
								{
									throw new ApplicationException("Error in one of the formulas; The PsiCorrMatrix argument could not be added to all uncertain variables.");
								}
								continue;
							}
	                    

							// Otherwise every existing correlation argument is removed first. The
							// loop removes only the first entry found, parses the shortened text
							// again, and stops when the parser finds none. Parsing again is needed
							// because each removal shifts the positions of everything after it.
							bool bInserted = false;
							for (; ;)
							{
								Dictionary<string, List<Parser.CorrEntry>> foundUses = new Dictionary<string, List<Parser.CorrEntry>>();
								//remove callers using the same matrix
								Parser parser = new Parser();
								foundUses.Clear();
								// This overload parses the working string rather than the cell's
								// current formula, so it sees the removals already made.
								parser.ParseCorrelation(Titles[i], strFormula, ref foundUses);
                                foreach (List<Parser.CorrEntry> l in foundUses.Values)
								{
                                    Parser.CorrEntry entry = l[0];
                                    int nPos = entry.PosInForm.Position; int nLength = entry.PosInForm.Length;
                                    // The span grows forward to the next ')' or ',' and then takes
                                    // a following comma. It then walks back to the previous ',' or
                                    // '(', keeping the '(' itself. Finally it extends until it
                                    // ends just after a ')', so the whole correlation call and one
                                    // separator go.
                                    for (; strFormula[nPos + nLength] != ')' && strFormula[nPos + nLength] != ',' && nPos + nLength < strFormula.Length; nLength++)
                                        ;
                                    if (strFormula[nLength + nPos] == ',')
                                    {
                                        nLength++;
                                    }
                                    while (strFormula[nPos] != ',' && strFormula[nPos] != '(' && nPos >= 0)
                                    {
                                        nPos--; nLength++;
                                    }
                                    if (strFormula[nPos] == '(')
                                    {
                                        nPos++; nLength--;
                                    }
                                    while (nLength < strFormula.Length && strFormula[(nPos + nLength) - 1] != ')')
                                    {
                                        nLength++;
                                    }
                                    strFormula = strFormula.Remove(nPos, nLength);
                                    break;
								}
								// No entry was left to remove, so the formula is ready for the new
								// argument.
								if (foundUses.Count == 0)
									break;
							}
							{
								// The first name in DistFuncs order that occurs anywhere in the
								// upper-cased formula, as a plain substring, marks the
								// distribution call. Only that call receives the argument.
								String strFormCheck = strFormula.ToUpper();
								foreach (String strDist in Parser.DistFuncs)
								{
									String strDistCheck = strDist.ToUpper();
									int nMatr = strFormCheck.IndexOf(strDistCheck);
									if (nMatr >= 0)
									{
										Parser parser = new Parser();
										String strParamName = "";
										List<String> listParams = new List<String>();
										List<bool> listArray = new List<bool>();
										List<int> listStart = new List<int>();
										List<int> listEnd = new List<int>();
										if (parser.ParseFunctionFromCurIndex(strFormula, out strParamName, nMatr, listParams, listArray, listStart, listEnd))
										{
											bInserted = true;
											// With parameters present, ", arg" is inserted just
											// past the last parameter, at its recorded start plus
											// end value. An empty parameter list takes the bare
											// argument at CurIndex-1.
											if (listStart.Count != 0)
											{
                                                strFormula = strFormula.Insert(listStart[listStart.Count - 1] + listEnd[listStart.Count - 1], ", " + strMatrParam);
                                            }
											else
											{
                                                strFormula = strFormula.Insert(parser.CurIndex - 1, strMatrParam);
											}
											break;
										}
									}
								}
								// If no distribution call could be parsed, a message is shown but
								// the formula is still written back, now without its old
								// correlation arguments.
								if (!bInserted)
                                    Global.Box("The correlation matrix could not be added.", Global.AppData.Title,
										MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
								// Any failure while writing the formula is replaced by one general
								// message, and processing of the remaining titles stops.
								try
								{
									Global.SetFormula(Titles[i], strFormula);
								}
								catch (Exception)
								{
									throw new ApplicationException("Error in one of the formulas; The PsiCorrMatrix argument could not be added to all uncertain variables.");
								}
							}
						}
					}

                    // Weights that were held in memory become cell comments on the final block.
                    if (corrWeights != null)
                        corrWeights.PopulateRange(Range);
				}
				catch (Exception e_)
				{
					// Errors are reported here and not rethrown, so callers of Init and CreateNew
					// cannot tell that the sheet update failed.
					Global.ShowError(e_);
				}
				finally
				{
					// Restores the user's screen-updating and calculation settings even after an
					// error.
					Global.Application.ScreenUpdating = bScreenUpdating;
					Global.Application.Calculation = nCalc;
				}
				// The state is recorded after the sheet work, using the block after any header
				// shift.
				_Range = Range;
				_Titles = Titles;

				_strInstanceName = strName;
				_nCorrType = corrType;
				_nArchType = archType;
				_fFreedom = freedom;
				_nReflex = reflex;

                // Only upper-triangle keys with c greater than r are written, because lower cells
                // hold mirror formulas. Keys are zero-based, so key (r=0, c=2) goes to Cells[1,3].
                if (cachedValues != null)
                {
                    foreach (uint v in cachedValues.Keys)
                    {
                        int r;
                        int c;
                        DecodeCacheKey(v, out r, out c);
                        if (c > r)
                            _Range.Cells[r + 1, c + 1].Value2 = cachedValues[v];
                    }
                }
			}
        }

        /// <summary>
        /// A null Range passes both checks. Otherwise the block must be square and as tall as the
        /// title list; for example, a 3x3 block with two titles throws.
        /// </summary>
        void Validate(Excel.Range Range, List<Excel.Range> Titles)
        {
            if (Range != null && Range.Rows.Count != Range.Columns.Count)
                throw new ApplicationException("Matrix " + Global.ResourceLocator.GetRangeName(Range.Address[true, true]) + " must be square");
            if (Range != null && Range.Rows.Count != Titles.Count)
                throw new ApplicationException("The size of the Titles must match the dimensions of the matrix " +
                    Global.ResourceLocator.GetRangeName(Range.Address[true, true]) + ".");          
        }

        /// <summary>
        /// Convenience overload with no caches, no weights and no distribution indexes.
        /// </summary>
        public static CorrelationMatrix CreateNew(Excel.Range Range, List<Excel.Range> Titles, bool bWriteTitles, String strName, Correlations.CorrelationType nCorrType, Correlations.ArchimedeanType nArchType, double fFreedom, Correlations.Reflex nReflex)
        {
            return CreateNew(Range, Titles, null, null, bWriteTitles, strName, nCorrType, nArchType, fFreedom, nReflex, null);
        }

        /// <summary>
        /// Builds an empty matrix and runs Init on it, so the sheet and the title formulas are
        /// written, unlike the field-only constructors.
        /// </summary>
        public static CorrelationMatrix CreateNew(Excel.Range Range, List<Excel.Range> Titles, Dictionary<uint, double> cachedValues, CorrWeightTypeCollection corrWeights, bool bWriteTitles, String strName, Correlations.CorrelationType nCorrType, Correlations.ArchimedeanType nArchType, double fFreedom, Correlations.Reflex nReflex, List<int> distIndexes = null)
        {
            CorrelationMatrix m = new CorrelationMatrix();
            m.Init(Range, Titles, cachedValues, corrWeights, bWriteTitles, strName, nCorrType, nArchType, fFreedom, nReflex, distIndexes);
            return m;
        }

        /// <summary>
        /// Title i is row and column i of the matrix and receives index i+1 in its correlation
        /// argument. Entries can be null; such entries show as "Unknown Cell".
        /// </summary>
        List<Excel.Range> _Titles;
        public List<Excel.Range> Titles { get { return _Titles; } }

        /// <summary>
        /// Makes one button element whose id is "ID" plus the local absolute address and whose
        /// label is that address. Its action callback is Correlation_OnAction.
        /// </summary>
        public String MenuXML
        {
            get
            {
                String strAddr = Range.Address[true, true].ToString();
                return "<button id=\"ID" + strAddr + "\" label=\"" + strAddr + "\" onAction=\"Correlation_OnAction\"/> \r\n";
            }
        }

        /// <summary>
        /// Adds one child node per title, in title order, keyed and labelled by a display name.
        /// Each node's Tag holds the title range, or null for an unknown cell.
        /// </summary>
        public void PopulateChildren(TreeNode tnThis)
        {
            String strName = "";
            for (int i = 0; i < _Titles.Count; i++)
            {
                String strAbsAddr, strAsSeenAddr;
                if (_Titles[i] != null)
                {
                    strAbsAddr = _Titles[i].Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                    strAsSeenAddr = _Titles[i].Address[true, true];
                    String strRealName = Global.ResourceLocator.GetDistName(strAbsAddr);
                    // When no distribution name exists, so the lookup returns the plain address,
                    // and the title is on another sheet than the matrix's (a copula's is its first
                    // title's), the external address is used without its workbook name. For
                    // example, "[Book1]Sheet2!$A$1" becomes "Sheet2!$A$1".
                    if (strRealName == strAsSeenAddr && _Titles[i].Worksheet.Name != Worksheet.Name)
                    {
                        String strBook = _Titles[i].Worksheet.Parent.Name;
                        strAbsAddr = strAbsAddr.Replace(strBook, "");
                        strAbsAddr = strAbsAddr.Replace("[]", "");
                        strName = strAbsAddr;
                    }
                    else
                    {
                        strName = strRealName;
                    }
                }
                else
                    strName = "Unknown Cell";
                // Unknown cells are shown red so they stand out from resolved titles.
                TreeNode node = tnThis.Nodes.Add(strName, strName, CorrelationMatrix.strDistribution, CorrelationMatrix.strDistribution);
				if (_Titles[i] == null)
					node.ForeColor = Color.Red;
				else
					node.ForeColor = Color.Black;
				node.Tag = _Titles[i];
            }
        }

        /// <summary>
        /// Adds the matrix node under the parent, labelled with VisibleName, then its title
        /// children. The node's Tag holds this matrix so a selection can be mapped back to it.
        /// </summary>
        public TreeNode PopulateTreeView(TreeNode tnParent)
        {
            String strText = VisibleName;
            TreeNode tnThis = tnParent.Nodes.Add(strText, strText, CorrelationMatrix.strCorrelation, CorrelationMatrix.strCorrelation);
            tnThis.Tag = this;
            PopulateChildren(tnThis);
            return tnThis;
        }

        #region Value/Size
        /// <summary>
        /// Created once in the default constructor and never replaced. It reads this matrix's Range
        /// each time it decides between comments and its own cache.
        /// </summary>
        CorrWeightTypeCollection _corrWeights;
        public CorrWeightTypeCollection Weights { get { return _corrWeights; } }

        /// <summary>
        /// Zero-based element access as text. An Archimedean copula returns FreeDom for every
        /// position. With a range, the cell value is returned, and empty or non-numeric content
        /// reads as "0"; for example, a cell holding abc gives "0". Any exception while reading
        /// also yields "0", and only a matrix with no range reads the cache.
        /// </summary>
        public String this[int Row, int Column]
        {
            get
            {
                try
                {
                    if (CorrType == Correlations.CorrelationType.ArchimedeanCopula)
                        return FreeDom.ToString();
                    if (_Range != null)
                    {
                        object v = ((Excel.Range)_Range[Row + 1, Column + 1]).Value2;
                        string strVal = v != null ? v.ToString() : "0";
                        double fTest;
                        if (!double.TryParse(strVal, out fTest))
                            strVal = "0";
                        return strVal;
                    }
                }
                catch
                {
                    return "0";
                }
                return GetCacheValue(Row, Column).ToString();
            }
            // Setting a value on an Archimedean copula parses it into FreeDom, raises ParamChanged
            // and, outside restructure mode, writes the new parameter into the title formulas.
            // double.Parse throws on text that is not a number.
            set
            {
                if (CorrType == Correlations.CorrelationType.ArchimedeanCopula)
                {
                    FreeDom = double.Parse(value);
                    OnParamChanged();
                    if (!_bRestructureMode)
                    {
                        // For each copula entry found in a title formula, the text between the
                        // first ',' or ')' after the entry position and the following ',' or ')'
                        // is replaced by FreeDom. The formula is written back after each entry.
                        for (int i = _Titles.Count - 1; i >= 0; i--)
                        {
                            if (_Titles[i] != null)
                            {
                                String strFormula = _Titles[i].Formula.ToString();
                                Dictionary<string, List<Parser.CorrEntry>> foundUses = new Dictionary<string, List<Parser.CorrEntry>>();
                                new Parser().ParseCorrelation(_Titles[i], ref foundUses);
                                foreach (String strKey in foundUses.Keys)
                                {
                                    List<Parser.CorrEntry> l = foundUses[strKey];
                                    for (int j = l.Count - 1; j >= 0; j--)
                                    {
                                        Parser.CorrEntry entry = l[j];
                                        if (entry._nCorrType != Correlations.CorrelationType.CorrelationMatrix)
                                        {
                                            int nPos = entry.PosInForm.Position;
                                            int nLength = 0, nStart = 0, nEnd = 0;
                                            for (; strFormula[nPos + nLength] != ')' && strFormula[nPos + nLength] != ',' && nPos + nLength < strFormula.Length; nLength++)
                                                ;
                                            if (strFormula[nPos + nLength] == ',')
                                            {
                                                nStart = nPos + nLength;
                                                nLength++;
                                            }
                                            while (strFormula[nPos + nLength] != ')' && strFormula[nPos + nLength] != ',' && nPos + nLength < strFormula.Length)
                                                nLength++;
                                            if (strFormula[nPos + nLength] == ',' || strFormula[nPos + nLength] == ')')
                                                nEnd = nPos + nLength;
                                            strFormula = strFormula.Remove(nStart + 1, nEnd - nStart - 1).Insert(nStart + 1, FreeDom.ToString());
                                            Global.SetFormula(_Titles[i], strFormula);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return;
                }
                // A lower-triangle write ignores the value and sets the mirror formula to the
                // transposed cell again. Upper and diagonal writes store the text as a formula, so
                // "=A1" becomes a live reference.
                if (_Range != null)
                {
                    try
                    {
                        if (Row > Column)
                            ((Excel.Range)_Range[Row + 1, Column + 1]).Formula = "=" + ((Excel.Range)Range[Column + 1, Row + 1]).get_AddressLocal(true, true, Global.Application.ReferenceStyle);
                        else
                            ((Excel.Range)_Range[Row + 1, Column + 1]).Formula = value;
                    }
                    catch
                    {
                        Global.ShowError("Cannot set matrix element at Row=" + Row + ", Column=" + Column + "!");
                    }
                }
                else
                    SetCacheValue(Row, Column, double.Parse(value));
            }
        }

        /// <summary>
        /// Row count of the block. It is 0 when there is no range, which includes copulas even when
        /// they have titles.
        /// </summary>
        public int Size
        {
            get
            {
                if (_Range == null)
                    return 0;
                return _Range.Rows.Count;
            }
        }

        /// <summary>
        /// Per-pair weights. With a range, a weight is a marker on the first line of the comment on
        /// the upper-triangle cell; otherwise it stays in a dictionary until PopulateRange writes
        /// it out. The diagonal and unmarked pairs read as MostLike.
        /// </summary>
        internal class CorrWeightTypeCollection
        {
            /// <summary>
            /// Keyed by Key on the row and column as passed. Only WriteComment swaps them into
            /// upper-triangle order.
            /// </summary>
            Dictionary<uint, CorrWeightType> _cachedValues = new Dictionary<uint, CorrWeightType>();
            private CorrelationMatrix _Matrix;

            public CorrWeightTypeCollection(CorrelationMatrix m)
            {
                _Matrix = m;
            }

            /// <summary>
            /// Same layout as MakeCacheKey, but masked to 16 bits each. For example, Key(1,4) = 1 |
            /// 4&lt;&lt;16 = 262145.
            /// </summary>
            static uint Key(int nRow, int nCol)
            {
                return (uint)(((nRow & 0xFFFF) << 0) | ((nCol & 0xFFFF) << 16));
            }

            /// <summary>
            /// Inverse of Key: 262145 decodes to row 1 and column 4.
            /// </summary>
            static void Decode(uint nKey, out int nRow, out int nCol)
            {
                nRow = (int)(nKey & 0xFFFF);
                nCol = (int)((nKey >> 16) & 0xFFFF);
            }

            /// <summary>
            /// Swaps the pair so the row is not greater than the column. For example, (3,1) becomes
            /// (1,3), so both orders of a pair share the upper-triangle cell.
            /// </summary>
            void ActualWeightCoords(ref int nRow, ref int nCol)
            {
                if (nRow < nCol)
                    return;
                int nTmp = nRow;
                nRow = nCol;
                nCol = nTmp;
            }

            /// <summary>
            /// Rewrites the comment on the pair's upper cell. MoreLike and LeastLike produce a
            /// marker line, and MostLike produces none. Only a recognised marker line is removed
            /// from the existing comment, and the rest of the user's text is kept.
            /// </summary>
            private void WriteComment(Excel.Range rng, int Row, int Column, CorrWeightType value)
            {
                ActualWeightCoords(ref Row, ref Column);
                string strAdd = "", strRest = "";
                if (value == CorrWeightType.MoreLike)
                    strAdd = "Analytic Solver = AS More Like";
                else if (value == CorrWeightType.LeastLike)
                    strAdd = "Analytic Solver = AS Least Like";
                Excel.Range cell = rng[Row + 1, Column + 1];
                // The worksheet is activated only when the active sheet is missing or is not a
                // worksheet.
                if (Global.Application.ActiveSheet == null || !(Global.Application.ActiveSheet is Excel.Worksheet))
                    cell.Worksheet.Activate();
                // An old first line counts as a marker if, lower-cased and without spaces, it
                // contains "asmorelike" or "asleastlike". For example, "AS Least Like\nnote" set
                // to MostLike leaves the comment "note".
                if (cell.Comment != null)
                {
                    strRest = cell.Comment.Text();

                    int nInd = strRest.IndexOf('\n');
                    String strFirst = nInd >= 0 ? strRest.Substring(0, nInd) : strRest;
                    strFirst = strFirst.ToLower();
                    while (strFirst.IndexOf(' ') >= 0)
                        strFirst = strFirst.Replace(" ", "");
                    if (strFirst.Contains("asmorelike") || strFirst.Contains("asleastlike"))
                    {
                        if (nInd >= 0)
                            strRest = strRest.Substring(nInd + 1);
                        else
                            strRest = "";
                    }
                    cell.Comment.Delete();
                }
                // The new marker goes on the first line, followed by the kept text. If neither
                // exists, the cell is left without a comment.
                if (strAdd != "")
                {
                    if (strRest != "")
                        strAdd += "\n" + strRest;
                    cell.AddComment(strAdd);
                }
                else if (strRest != "")
                {
                    cell.AddComment(strRest);
                }
            }

            /// <summary>
            /// Both orders of a pair read the same comment when a range exists. The first comment
            /// line is matched the same way WriteComment recognises markers, and a missing comment
            /// or no marker reads as MostLike.
            /// </summary>
            public CorrWeightType this[int Row, int Column]
            {
                get
                {
                    if (Row == Column)
                        return CorrWeightType.MostLike;
                    // Without a range, the cache is read using the coordinates exactly as given.
                    if (_Matrix.Range == null)
                    {
                        CorrWeightType t;
                        if (_cachedValues.TryGetValue(Key(Row, Column), out t))
                            return t;
                        else
                            return CorrWeightType.MostLike;
                    }
                    ActualWeightCoords(ref Row, ref Column);
                    Excel.Comment commentObj = _Matrix.Range[Row + 1, Column + 1].Comment;
                    if (commentObj == null)
                        return CorrWeightType.MostLike;
                    string strText = commentObj.Text();
                    int nEnter = strText.IndexOf('\n');
                    if (nEnter >= 0)
                        strText = strText.Substring(0, nEnter);
                    while (strText.IndexOf(' ') >= 0)
                        strText = strText.Replace(" ", "");
                    strText = strText.ToLower();
                    if (strText.Contains("asmorelike"))
                        return CorrWeightType.MoreLike;
                    else if (strText.Contains("asleastlike"))
                        return CorrWeightType.LeastLike;
                    return CorrWeightType.MostLike;
                }
                // Diagonal writes are ignored, because the diagonal is always MostLike.
                set
                {
                    if (Row == Column)
                        return;
                    if (_Matrix.Range == null)
                    {
                        _cachedValues[Key(Row, Column)] = value;
                    }
                    else
                    {
                        WriteComment(_Matrix.Range, Row, Column, value);
                    }
                }
            }

            /// <summary>
            /// Writes every cached weight as a comment on the given block. MostLike entries only
            /// remove marker lines. The cache is kept after copying.
            /// </summary>
            public void PopulateRange(Excel.Range range)
            {
                foreach (uint k in _cachedValues.Keys)
                {
                    int nRow, nCol;
                    Decode(k, out nRow, out nCol);
                    WriteComment(range, nRow, nCol, _cachedValues[k]);
                }
            }
        }

        #endregion

        #region Address
        /// <summary>
        /// The matrix block without any header row or column. It is null for copulas and for
        /// matrices held only in the caches.
        /// </summary>
        private Excel.Range _Range;
        public Excel.Range Range { get { return _Range; } set { _Range = value; } }

        /// <summary>
        /// External absolute address with the "[Book]" part removed, such as "Sheet1!$B$2:$D$4". It
        /// is empty when there is no range or the address cannot be read.
        /// </summary>
        public String Address
        {
            get
            {
                if (_Range == null)
                    return "";
                try
                {
                    String strAddr = Range.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                    String strBook = Range.Worksheet.Parent.Name;
                    return strAddr.Replace("[" + strBook + "]", "");
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// A copula takes the sheet of its first title, so it needs at least one title. A matrix
        /// with no range falls back to the active sheet; otherwise the block's own sheet is used.
        /// </summary>
        public Excel.Worksheet Worksheet
        {
            get
            {
                if (CorrType == Correlations.CorrelationType.ArchimedeanCopula)
                {
                    return (Global.Application.Range[Titles[0].Address[true, true, Excel.XlReferenceStyle.xlA1, true], Type.Missing]).Worksheet;
                }
                if (_Range == null)
                    return (Excel.Worksheet)Global.Application.ActiveSheet;
                return _Range.Worksheet;
            }
        }

        /// <summary>
        /// Like Worksheet, but it reads Range directly, so a non-copula needs a range.
        /// </summary>
        public String WksName
        {
            get
            {
                if (CorrType == Correlations.CorrelationType.ArchimedeanCopula)
                {
                    return (Global.Application.Range[Titles[0].Address[true, true, Excel.XlReferenceStyle.xlA1, true], Type.Missing]).Worksheet.Name;
                }
                return Range.Worksheet.Name;
            }
        }

        /// <summary>
        /// nIndex must be a valid title position, because the list is read before the try. A null
        /// title or a failed lookup gives "Unknown Cell".
        /// </summary>
        public String GetFormattedTitle(int nIndex)
        {
            if (_Titles[nIndex] == null)
                return "Unknown Cell";
            try
            {
            	Excel.Range title = _Titles[nIndex];
                string strAddr = title.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                String strReturn = strAddr;
                String strBook = title.Worksheet.Parent.Name;
                strReturn = strReturn.Replace("[" + strBook + "]", "");
                String strCell = Global.ResourceLocator.GetDistName(strReturn);
                strAddr = Global.ResourceLocator.GetRangeName(strAddr, Worksheet);
                // The range name, relative to this matrix's sheet, is used only if it is longer
                // than the distribution name and ends with it, for example Sheet2!Sales over
                // Sales.
                if (strCell != strAddr && (strAddr.Length > strCell.Length && strAddr.Substring(strAddr.Length - strCell.Length) == strCell))
                    strCell = strAddr;
                return strCell;
            }
            catch
            {
                    return "Unknown Cell";
            }
        }
        #endregion

        #region Editing
        /// <summary>
        /// Removes title nTitle. The cell values move up and left over its row and column, and the
        /// block shrinks by one row and one column. The removed title loses its correlation
        /// argument. Later titles get their index reduced, and every remaining title gets the new
        /// block address.
        /// </summary>
        public void DeleteTitle(int nTitle)
        {
            try
            {
                // The address before shrinking. Arguments are matched against it, since they still
                // name the old block.
                String strAddr = _Range.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                int nRow = _Range.Row;
                int nColumn = _Range.Column;
                // Here i is the column offset and j the row offset. Cells past nTitle in either
                // direction take the value from one row down, one column right, or both.
                for (int i = 0; i < _Range.Columns.Count; i++)
                    for (int j = 0; j < _Range.Rows.Count; j++)
                    {
                        if (i >= nTitle || j >= nTitle)
                        {
                            if (i < nTitle)
                                _Range.Worksheet.Cells[nRow + j, nColumn + i] = _Range.Worksheet.Cells[nRow + j + 1, nColumn + i];
                            else if (j < nTitle)
                                _Range.Worksheet.Cells[nRow + j, nColumn + i] = _Range.Worksheet.Cells[nRow + j, nColumn + i + 1];
                            else
                                _Range.Worksheet.Cells[nRow + j, nColumn + i] = _Range.Worksheet.Cells[nRow + j + 1, nColumn + i + 1];
                        }
                    }
                for (int i = 0; i < _Range.Columns.Count; i++)
                    _Range.Worksheet.Cells[nRow + _Range.Rows.Count, nColumn + i].Value2 = "";
                for (int i = 0; i < _Range.Rows.Count; i++)
                    _Range.Worksheet.Cells[nRow + i, nColumn + _Range.Columns.Count].Value2 = "";

                // Minus one for the inclusive end, and minus one more for the removed row and
                // column.
                int nRowEnd = _Range.Row + _Range.Rows.Count - 1 - 1;
                int nColEnd = _Range.Column + _Range.Columns.Count - 1 - 1;
                Excel.Range rngStart = _Range.Worksheet.Cells[nRow, nColumn], rngEnd = _Range.Worksheet.Cells[nRowEnd, nColEnd];
                _Range = _Range.Application.Range[rngStart, rngEnd];
                // External address of the shrunk block, written into every remaining argument.
                String strParamName = _Range.Address[true, true, Excel.XlReferenceStyle.xlA1, true];

                for (int i = 0; i < _Titles.Count; i++)
                {
                    if (_Titles[i] != null)
                    {
                        String strFormula = _Titles[i].Formula.ToString();
                        //remove matrix reference
                        Dictionary<string, List<Parser.CorrEntry>> foundUses = new Dictionary<string, List<Parser.CorrEntry>>();
                        Parser parser = new Parser();
                        parser.ParseCorrelation(_Titles[i], ref foundUses);
                        foreach (String strFunc in foundUses.Keys)
						{
							string strFuncName, strRangeName;
							Parser.CorrNameRangeFromKey(strFunc, out strFuncName, out strRangeName);
							// Only arguments naming this matrix by its old address are changed.
							if (strRangeName == strAddr)
							{
								List<Parser.CorrEntry> l = foundUses[strFunc];
								// Entries are handled from last to first, so edits later in the
								// text leave earlier stored positions valid, provided the list is
								// in text order.
								for (int j = l.Count - 1; j >= 0; j--)
								{
									Parser.CorrEntry entry = l[j];
									// The removed title's argument is cut with the same span rules
									// Init uses to drop old arguments.
									if (i == nTitle)
									{
										int nPos = entry.PosInForm.Position; int nLength = entry.PosInForm.Length;
										for (; strFormula[nPos + nLength] != ')' && strFormula[nPos + nLength] != ',' && nPos + nLength < strFormula.Length; nLength++)
											;
										if (strFormula[nLength + nPos] == ',')
										{
											nLength++;
										}
										while (strFormula[nPos] != ',' && strFormula[nPos] != '(' && nPos >= 0)
										{
											nPos--; nLength++;
										}
										if (strFormula[nPos] == '(')
										{
											nPos++; nLength--;
										}
										while (nLength < strFormula.Length && strFormula[(nPos + nLength) - 1] != ')')
										{
											nLength++;
										}
										strFormula = strFormula.Remove(nPos, nLength);
									}
									//replace with current range
									else
									{
										int nPos, nLength;
										// Titles after the removed one move up a place, so their
										// one-based index becomes i. For example, the title at
										// list position 3 goes from index 4 to " 3".
										if (i > nTitle)
										{
											nPos = entry.IndexPosInForm.Position; nLength = entry.IndexPosInForm.Length;
											while (nPos > 0)
											{
												if (strFormula[nPos - 1] == ',')
													break;
												nPos--; nLength++;
											}
											while (nLength > 0 && strFormula[(nPos + nLength) - 1] == ')')
											{
												nLength--;
											}
											strFormula = strFormula.Remove(nPos, nLength);
											strFormula = strFormula.Insert(nPos, " " + i);
										}
										// The matrix reference comes before the index in the
										// argument, so editing the index first leaves this stored
										// position valid. The span runs from just after the '(' up
										// to the next ','.
										nPos = entry.MatrixPosInForm.Position; nLength = entry.MatrixPosInForm.Length;
										while (nPos > 0)
										{
											if (strFormula[nPos - 1] == '(')
												break;
											nPos--; nLength++;
										}
										while (nLength > 0 && strFormula[nPos + nLength] != ',')
										{
											nLength--;
										}
										strFormula = strFormula.Remove(nPos, nLength);
										strFormula = strFormula.Insert(nPos, strParamName);
									}
									Global.SetFormula(_Titles[i], strFormula);
								}
							}
                        }
                    }
                }
                // The title is removed only after the formulas are rewritten, so the loop above
                // used the old positions.
                _Titles.RemoveAt(nTitle);
                OnAddressChanged();
            }
            catch (Exception e_)
            {
                Global.ShowError(e_);
            }
        }

        /// <summary>
        /// Appends the titles after the existing ones.
        /// </summary>
        public bool AddTitles(List<Excel.Range> Titles)
        {
            return InsertTitles(_Titles.Count, Titles);
        }

        /// <summary>
        /// Inserts titles at list position nFrom. It returns false without changing anything if any
        /// new title is already present. Otherwise the block grows by the number of titles and the
        /// cell values are moved to make room. The new titles get PsiCorrMatrix arguments, and the
        /// existing titles are re-pointed at the grown block.
        /// </summary>
        public bool InsertTitles(int nFrom, List<Excel.Range> Titles)
        {
            for (int i = Titles.Count - 1; i >= 0; i--)
            {
                for (int j = _Titles.Count - 1; j >= 0; j--)
                {
                    if (Parser.Utils.Equals(Titles[i], _Titles[j]))
                    {
                        Global.Box("This input distribution is already in the correlation matrix.", Global.AppData.Title,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        return false;
                    }
                }
            }

            // With no range, defaults are saved, and the application settings are not touched in
            // the finally block.
            bool bScreenUpdating = _Range != null ? _Range.Application.ScreenUpdating : true;
            Excel.XlCalculation nCalc = _Range != null ? _Range.Application.Calculation : Excel.XlCalculation.xlCalculationAutomatic;
            try
            {
                String strMatName = "";
                int nOldSize = 0;
                // The old external address is kept in strMatName so existing arguments can be
                // matched. The block is then widened and deepened by the number of titles from the
                // same top-left cell.
                if (_Range != null)
                {
                    _Range.Application.Calculation = Excel.XlCalculation.xlCalculationManual;
                    _Range.Application.ScreenUpdating = false;
                    strMatName = _Range.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                    nOldSize = _Range.Columns.Count;
                    int nRowStart = _Range.Row;
                    int nColStart = _Range.Column;
                    int nRowEnd = _Range.Row + _Range.Rows.Count + Titles.Count - 1;
                    int nColEnd = _Range.Column + _Range.Columns.Count + Titles.Count - 1;
                    Excel.Range rngStart = _Range.Worksheet.Cells[nRowStart, nColStart], rngEnd = _Range.Worksheet.Cells[nRowEnd, nColEnd];
                    _Range = _Range.Application.Range[rngStart, rngEnd];
                }
                for (int i = 0, j = nFrom; i < Titles.Count; i++, j++)
                {
                    _Titles.Insert(j, Titles[i]);
                }
                if (_Range != null)
                {
                    // Upper cells of each old row from the insertion column onward are copied, as
                    // values, that many columns right, and their lower counterparts that many rows
                    // down; rows from the insertion point onward also move that many rows down. The
                    // vacated cells are then reset to 0, or 1 on the diagonal.
                    for (int i = nOldSize - 1; i >= 0; i--)
                    {
                        for (int j = nOldSize; j >= Math.Max(nFrom, i); j--)
                        {
                            Excel.Range rngFrom, rngTo;
                            if (j > i && j < nOldSize)
                            {
                                int nTo = i < nFrom ? i : i + Titles.Count;
                                rngTo = _Range.Cells[nTo + 1, j + 1 + Titles.Count];
                                rngFrom = _Range.Cells[i + 1, j + 1];
                                rngTo.Value2 = rngFrom.Value2;
                                rngTo = _Range.Cells[j + 1 + Titles.Count, nTo + 1];
                                rngFrom = _Range.Cells[j + 1, i + 1];
                                rngTo.Value2 = rngFrom.Value2;
                            }
                            if (i == j)
                            {
                                _Range.Cells[i + 1, j + 1].Value2 = 1;
                            }
                            else
                            {
                                _Range.Cells[i + 1, j + 1].Value2 = 0;
                                _Range.Cells[j + 1, i + 1].Value2 = 0;
                            }
                        }
                    }
                    // Blank cells in the grown block become 0, and the whole diagonal is forced to
                    // 1.
                    for (int i = Range.Rows.Count; i >= 1; i--)
                    {
                        for (int j = Range.Columns.Count; j >= 1; j--)
                        {
							//to allow for async input
							object v = Range.Cells[i, j].Value2;
							if (v == null || v.ToString() == "" || i==j)
							{
								Range.Cells[i, j].Value2 = (i == j) ? 1 : 0;
							}  
                        }
                    }

                    // This is the address of the grown block, written into every updated argument.
                    String strMatrOld = Range.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                    for (int i = 0; i < _Titles.Count; i++)
                    {
                        // Titles before nFrom keep their index and get only the new address.
                        // Inserted titles get a fresh argument. Titles after the inserted block
                        // get index i+1 and the new address.
                        if (i >= nFrom)
                        {
                            if (i < nFrom + Titles.Count)
                            {
                                // Inserted titles get an unnamed PsiCorrMatrix argument with the
                                // new one-based position. Their old correlation arguments are not
                                // stripped first, unlike in Init.
                                String strOld = _Titles[i].Formula.ToString();
                                String strMatrParam = "PsiCorrMatrix(" + Global.ResourceLocator.GetRangeName(strMatrOld) + ", " + (i + 1) + ")";
                                bool bInserted = false;
                                String strOldCheck = strOld.ToUpper();
                                foreach (String strDist in Parser.DistFuncs)
                                {
                                    String strDistCheck = strDist.ToUpper();
                                    int nMatr = strOldCheck.IndexOf(strDistCheck);
                                    if (nMatr >= 0)
                                    {
                                        Parser parser = new Parser();
										String strParamName = "";
										List<String> listParams = new List<String>();
										List<bool> listArray = new List<bool>();
										List<int> listStart = new List<int>();
										List<int> listEnd = new List<int>();
										// This overload parses the cell's formula, so the
										// positions it returns are applied to strOld, which is
										// that formula's text.
										if (parser.ParseFunctionFromCurIndex(_Titles[i], out strParamName, nMatr, listParams, listArray, listStart, listEnd))
                                        {
                                            bInserted = true;
                                            if (listStart.Count != 0)
                                            {
                                                strOld = strOld.Insert(listStart[listStart.Count - 1] + listEnd[listStart.Count - 1], ", " + strMatrParam);
                                            }
                                            else
                                            {
                                                strOld = strOld.Insert(parser.CurIndex - 1, strMatrParam);
                                            }
                                            break;
                                        }
                                    }
                                }
                                // A formula with no parsable distribution call gets a message and
                                // is written back unchanged.
                                if (!bInserted)
                                    Global.Box("The correlation matrix could not be added.", Global.AppData.Title,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                                Global.SetFormula(_Titles[i], strOld);
                            }
                            else
                            {
                                Parser parser = new Parser();
                                Dictionary<string, List<Parser.CorrEntry>> foundUses = new Dictionary<string, List<Parser.CorrEntry>>();
                                parser.ParseCorrelation(_Titles[i], ref foundUses);
                                foreach (String strKey in foundUses.Keys)
								{
									string strFuncName, strRangeName ;
									Parser.CorrNameRangeFromKey(strKey, out strFuncName, out strRangeName);
									if (strRangeName == strMatName)
									{
										List<Parser.CorrEntry> l = foundUses[strKey];
										for (int j = l.Count - 1; j >= 0; j--)
										{
											Parser.CorrEntry entry = l[j];
											// Each entry rereads the cell formula and writes it
											// back. The index lies after the matrix reference, so
											// it is replaced first and the matrix position stays
											// valid. For example, after inserting two titles at
											// position 2, the title now at list position 4 gets
											// index "5".
											String strForm = entry.Position.Formula.ToString();
											strForm = strForm.Remove(entry.IndexPosInForm.Position, entry.IndexPosInForm.Length);
											strForm = strForm.Insert(entry.IndexPosInForm.Position, (i + 1).ToString());
											strForm = strForm.Remove(entry.MatrixPosInForm.Position, entry.MatrixPosInForm.Length);
											strForm = strForm.Insert(entry.MatrixPosInForm.Position, strMatrOld);
											Global.SetFormula(entry.Position, strForm);
										}
									}
								}
                            }
                        }
                        else
                        {
                            // Titles before the insertion point keep their index, and only the
                            // matrix reference changes to the new block.
                            Parser parser = new Parser();
                            Dictionary<string, List<Parser.CorrEntry>> foundUses = new Dictionary<string, List<Parser.CorrEntry>>();
                            parser.ParseCorrelation(_Titles[i], ref foundUses);
							foreach (String strKey in foundUses.Keys)
							{
								string strFuncName, strRangeName;
								Parser.CorrNameRangeFromKey(strKey, out strFuncName, out strRangeName);
								if (strRangeName == strMatName)
								{
									List<Parser.CorrEntry> l = foundUses[strKey];
									for (int j = l.Count - 1; j >= 0; j--)
									{
										Parser.CorrEntry entry = l[j];
										String strForm = entry.Position.Formula.ToString();
										strForm = strForm.Remove(entry.MatrixPosInForm.Position, entry.MatrixPosInForm.Length);
										strForm = strForm.Insert(entry.MatrixPosInForm.Position, strMatrOld);
										Global.SetFormula(entry.Position, strForm);
									}
								}
							}
                        }
                    }
                }
            }
            catch (Exception e_)
            {
                // A failure is reported and returns false, and the address-changed event is not
                // raised.
                Global.ShowError(e_);
                return false;
            }
            finally
            {
                if (_Range != null)
                {
                    _Range.Application.ScreenUpdating = bScreenUpdating;
                    _Range.Application.Calculation = nCalc;
                }
            }
            // Listeners are told only after a successful insert.
            OnAddressChanged();
            return true;
        }

        
        
        /// <summary>
        /// Removes every correlation argument from every title formula, whichever matrix it names,
        /// and then empties the title list. Null titles and unreadable formulas are skipped, and
        /// write failures are ignored.
        /// </summary>
        public void DeleteAllTitles()
        {
            try
            {
                foreach (Excel.Range rng in _Titles)
                {
                	if(rng == null)
                		continue;
                    String strFormula;
                    try
                    {
                        strFormula = rng.Formula.ToString();
                    }
                    catch
                    {
                        continue;
                    }
                    Dictionary<string, List<Parser.CorrEntry>> foundUses = new Dictionary<string, List<Parser.CorrEntry>>();
                    Parser parser = new Parser();
                    parser.ParseCorrelation(rng, ref foundUses);
                    foreach (String strKey in new List<String>(foundUses.Keys))
                    {
						string strFuncName, strRangeName;
						Parser.CorrNameRangeFromKey(strKey, out strFuncName, out strRangeName);
						List<Parser.CorrEntry> l = foundUses[strKey];
                        // Entries are removed from last to first so that earlier positions in the
                        // same string stay valid.
                        for (int j = l.Count - 1; j >= 0; j--)
                        {
                            Parser.CorrEntry entry = l[j];
                            // From the entry position the span runs to the first '(' and then to
                            // its matching ')', counting nested parentheses. For an entry at the
                            // function name, "=PsiNormal(0,1,PsiCorrMatrix(R,2))" spans
                            // "PsiCorrMatrix(R,2)".
                            int nPos = entry.PosInForm.Position; int nLength = 0;
                            while (nLength + nPos < strFormula.Length && strFormula[nLength + nPos] != '(')
                                nLength++;
                            if (strFormula[nLength + nPos] == '(')
                                nLength++;
                            int nBraces = 0;
                            while (nLength + nPos < strFormula.Length)
                            {
                                if (nBraces == 0 && strFormula[nLength + nPos] == ')')
                                {
                                    nLength++; break;
                                }
                                else if (strFormula[nLength + nPos] == '(')
                                    nBraces++;
                                else if (strFormula[nLength + nPos] == ')')
                                    nBraces--;
                                nLength++;
                            }
                            // A following comma is taken with the call. Otherwise the span walks
                            // back to the previous ',' or '(', keeping '('. In the example this
                            // removes ",PsiCorrMatrix(R,2)" and leaves "=PsiNormal(0,1)".
                            if (nLength + nPos < strFormula.Length && strFormula[nLength + nPos] == ',')
                            {
                                nLength++;
                            }
                            else
                            {
                                while (strFormula[nPos] != ',' && strFormula[nPos] != '(' && nPos >= 0)
                                {
                                    nPos--; nLength++;
                                }
                                if (strFormula[nPos] == '(')
                                {
                                    nPos++; nLength--;
                                }
                            }
                            strFormula = strFormula.Remove(nPos, nLength);
                        }
                        // The other keys' entries are found again in the shortened string, since
                        // their positions were read from the whole formula.
                        foundUses.Clear();
                        parser.ParseCorrelation(rng, strFormula, ref foundUses);
                        // The formula is written after each key's entries. A failed write is
                        // ignored, and the next key works on the same string.
                        try
                        {
                            Global.SetFormula(rng, strFormula);
                        }
                        catch
                        {
                        }
                    }
                }
                // The list is cleared even if some formulas could not be rewritten.
                _Titles.Clear();
                if(!_bStopEvents)
                	OnAddressChanged();
            }
            catch (Exception e_)
            {
                Global.ShowError(e_);
            }
        }

        /// <summary>
        /// Only a single cell can match, compared by external absolute address. The search runs
        /// backward, so the last matching position is returned, or -1 if none matches.
        /// </summary>
        public int FindTitle(Excel.Range range)
        {
            if (range.Columns.Count != 1 || range.Rows.Count != 1)
                return -1;
            String strAddr = range.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
            for (int i = _Titles.Count - 1; i >= 0; i--)
            {
                if (_Titles[i] != null && _Titles[i].Address[true, true, Excel.XlReferenceStyle.xlA1, true] == strAddr)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Resolves the text through the application. Bad text, or a matrix with no range (since
        /// _Range supplies the application), returns -1.
        /// </summary>
        public int FindTitle(String strTitle)
        {
            try
            {
                return FindTitle(_Range.Application.Range[strTitle, Type.Missing]);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// The static event notifies listeners of every matrix, and the instance event only those
        /// of one matrix. OnAddressChanged raises the instance event first.
        /// </summary>
        public static event AddresChangedEvent AddressChanged = null;
        public event AddresChangedEvent InstanceAddressChanged = null;
        protected virtual void OnAddressChanged()
        {
            if (InstanceAddressChanged != null)
                InstanceAddressChanged(this);
            if (AddressChanged != null)
                AddressChanged(this);
        }
        /// <summary>
        /// Raised only when an Archimedean copula's parameter is set through the indexer.
        /// </summary>
        public static event ParameterChangedEvent ParamChanged = null;
        public event ParameterChangedEvent InstanceParamChanged = null;
        protected virtual void OnParamChanged()
        {
            if (InstanceParamChanged != null)
                InstanceParamChanged(this);
            if (ParamChanged != null)
                ParamChanged(this);
        }
        #endregion
        /// <summary>
        /// Supplies element values for Archimedean copulas, which keep no cache of their own.
        /// Without a subscriber, every such value reads as 0.
        /// </summary>
        public event GetCellValueEvent GetCellValue = null;
    }
}
