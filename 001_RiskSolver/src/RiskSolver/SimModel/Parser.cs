/*
 * Reads the text of spreadsheet cell formulas character by character and turns calls to
 * psi-prefixed functions into distribution objects and correlation records. All scanning methods
 * share one cursor over one formula string. The public entry points set the text and start index,
 * the private function reader takes the name and opening parenthesis, and the parameter reader
 * consumes one argument at a time, including quoted strings, array constants and nested calls.
 * Argument values are resolved by trying, in order, a worksheet range, an array constant, a plain
 * number and finally spreadsheet evaluation on the sheet of the formula's cell. Nested control
 * functions write into fixed control-parameter slots, and correlation calls are collected into a
 * dictionary keyed by instance name and matrix address.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using RiskSolver.RSE;

namespace RiskSolver.SimModel
{
	/// <summary>
	/// Each instance keeps a single cursor and formula text, so a nested parse that must not
	/// disturb the current position is done on a fresh Parser, as the methods below do for array
	/// constants and nested calls.
	/// </summary>
	internal class Parser
	{   private int _nCurIndex; 
        /// <summary>
        /// Formula text being scanned. Each public entry point replaces it, and so does ParseArray.
        /// </summary>
        private string _strFormula = "";
        /// <summary>
        /// Set by ParseDistribution when the function name matched the alternative name of its
        /// distribution. This switches argument handling to name and value pairs.
        /// </summary>
        public bool _bAltForm;
        /// <summary>
        /// These four lists are index-aligned for the last call ParseDistribution read. They hold
        /// the argument text, whether it starts a psi call, its start position and the number of
        /// characters consumed for it.
        /// </summary>
        public List<string> _listParams = new List<string>();
        public List<bool> _listFunction = new List<bool>();
        public List<int> _listPositions = new List<int>();
        public List<int> _listSizes = new List<int>();
        /// <summary>
        /// Text form of each control value. It starts as the distribution's default numbers, and a
        /// slot is replaced by the argument text when a nested control function sets it.
        /// </summary>
        public List<string> _listControlParams = new List<string>();
        /// <summary>
        /// Alternative-form results: the alternative function name, the parameter names and their
        /// numeric values. The names come first from the property object and are then replaced by
        /// names written in the formula; values are NaN where no number could be obtained.
        /// </summary>
        public string _strAltFunctionName = "";
        public List<string> _listAltParams = new List<string>();
        public List<double> _listAltParamValues = new List<double>();

        /// <summary>
        /// Cache for DistFuncs; null means it is rebuilt on the next access.
        /// </summary>
        static private string[] _distFuncs = null;
        /// <summary>
        /// Every function name the parser treats as a distribution or sample function. It is built
        /// once from the distribution type enumeration and kept until ClearCachedStatics.
        /// </summary>
        public static string[] DistFuncs
        {
            get
            {
                if (_distFuncs == null)
                {   List<string> t = new List<string>();
                    // Each enumeration member is pushed through one reusable property object to
                    // read its primary and alternative function names.
                    Distribution_Type[] arr = (Distribution_Type[])Enum.GetValues(typeof(Distribution_Type));
                    DistributionProperty dp = new DistributionProperty();
                    foreach(Distribution_Type dist in arr)
                    {   if(dist == Distribution_Type.Uninitialized)
                            continue;

                        // A type the property object rejects is skipped rather than ending the
                        // build, so one unsupported member does not empty the list.
                        try
                        {
                            dp.DistType = dist;
                        }
                        catch
                        {   continue;
                        }

                        t.Add(dp.FcnName);
                        if(dp.AltFcnName != "")
                        {   t.Add(dp.AltFcnName);
                        }
                    }
                    dp.Dispose();
                    // These sample-data names do not come from the enumeration loop, so they are
                    // appended here.
                    string[] pSIP2 = {"PsiSlurp", "PsiSip", "PsiCertified", "PsiResample"};
                    foreach (string s in pSIP2)
                    {   t.Add(s);
                    }
                    // Deduplicate case-insensitively.
                    System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
                    // HashSet.Add returns false for a name already seen in any letter case, so the
                    // first spelling is kept and later ones and empty names are removed; for
                    // example Name, name and an empty entry reduce to just Name.
                    t.RemoveAll(s => string.IsNullOrEmpty(s) || !seen.Add(s));
                    _distFuncs = t.ToArray();
                }
                return _distFuncs;
            }
        }

        /// <summary>
        /// Drops the cached name list so the next DistFuncs access rebuilds it from the
        /// enumeration.
        /// </summary>
        static public void ClearCachedStatics()
        {
            _distFuncs = null;
        }

		/// <summary>
		/// Case-insensitive linear match of the trimmed name against DistFuncs. The first access
		/// may trigger the build of that list.
		/// </summary>
		static public bool IsStatistic(string strFunction)
		{
			strFunction = strFunction.Trim();
            foreach (string s in DistFuncs)
			{
				if (String.Compare(strFunction, s, true) ==0)
                    return true;
			}
			return false;
		}
       
        /// <summary>
        /// Produces argument text for a formula. Whole numbers pass through unchanged. Text that
        /// names a range is replaced by the name the resource locator gives its external absolute
        /// address relative to wksAct. Anything else becomes a quoted string.
        /// </summary>
        public static string GenName(string strName, Excel.Worksheet wksAct)
		{	strName = strName.Trim();

			int n;
			// Only integers return here; a decimal is not caught by this test and goes on to the
			// range lookup.
			if (int.TryParse(strName, out n))
				return strName;

            try
            {
                Excel.Range rng = Global.Application.Range[strName];
                return Global.ResourceLocator.GetRangeName(rng.Address[true, true, Excel.XlReferenceStyle.xlA1, true], wksAct);
            }
            catch
            {	strName = strName.Trim(new char[]{'"'});
				return "\"" + strName + "\"";
            }
		}

        /// <summary>
        /// Separator between a correlation instance name and a matrix address inside the dictionary
        /// keys built by GetCorrMatVisibleName and ParseCorrelation.
        /// </summary>
        internal static readonly string CorNameLocDelimiter = "\x01";
        /// <summary>
        /// Splits a key at the first separator: the text before it is the instance name and the
        /// text after it is the range. A key without the separator, as built for a matrix with no
        /// instance name, gives an empty name and the whole key as range.
        /// </summary>
        public static void CorrNameRangeFromKey(string strKey, out string strName, out string strRange)
        {   int nIndex = strKey.IndexOf(CorNameLocDelimiter);
            if(nIndex < 0)
            {   strName = "";
                strRange = strKey;
                return;
            }
            strName = strKey.Substring(0, nIndex);
            strRange = strKey.Substring(nIndex + CorNameLocDelimiter.Length);
        }

        /// <summary>
        /// Setting it chooses where the public ParseNextFunction resumes its search.
        /// </summary>
        public int CurIndex
        {
            get
            {
                return _nCurIndex;
            }
            set
            {
                _nCurIndex = value;
            }
        }

        /// <summary>
        /// Searches forward from the cursor for an identifier directly followed by '(' and then
        /// parses that call, returning false if the text ends first. The identifier begins with a
        /// letter and continues with letters, digits or underscores. Repeated calls walk through
        /// the calls of one formula. In =A1+PsiNormal(0,1) the scan reads A1, stops at '+', steps
        /// past it and finds PsiNormal at index 4.
        /// </summary>
        public bool ParseNextFunction(out string strFunction, List<string> listParams, List<bool> listFunction, List<int> listPositions, List<int> listSizes)
        {
            strFunction = "";

            bool bFound = false;
            while (_nCurIndex < _strFormula.Length)
            {
                // A space between a name and its parenthesis ends the identifier, so NAME (x) is
                // not found as a call.
                if (Char.IsLetter(_strFormula[_nCurIndex]))
                {   
                    int i = _nCurIndex;
                    for (; i < _strFormula.Length; i++)
                    {
                        if (_strFormula[i] == '(')
                        {   bFound = true;
                            break;
                        }
                        if (!Char.IsLetter(_strFormula[i]) && !Char.IsDigit(_strFormula[i]) && _strFormula[i] != '_')
                            break;
                    }
                    if (bFound)
                        break;
                    // Not a call, so the cursor jumps to the character that ended the identifier.
                    // The increment below then steps past it, so the same identifier is never
                    // rescanned.
                    _nCurIndex = i;
                }
                _nCurIndex++;
            }
            if (_nCurIndex >= _strFormula.Length)
                return false;

            // The cursor sits on the first letter of the name, and positions are recorded as plain
            // indexes into the formula.
            return ParseNextFunction(0, out strFunction, listParams, listFunction, listPositions, listSizes);
        }

        /// <summary>
        /// Does not reset the cursor, so the caller must set _nCurIndex first. nAbsPos is added to
        /// every recorded argument position, so positions inside a substring can be reported
        /// relative to an enclosing formula.
        /// </summary>
        public bool ParseFunction(string strFormula, int nAbsPos, out string strFunction, List<string> listParams, List<bool> listFunction, List<int> listPositions, List<int> listSizes)
        {
            _strFormula = strFormula;
            strFunction = "";
            listParams.Clear();
            listFunction.Clear();
            listPositions.Clear();
            listSizes.Clear();

            return ParseNextFunction(nAbsPos, out strFunction, listParams, listFunction, listPositions, listSizes);
        }

        /// <summary>
        /// Reads one call at the cursor: an optional '=', a name of letters and digits, spaces,
        /// then '(' and the argument list. Each argument adds one entry to all four lists. Returns
        /// false if the name is not followed by '(' or an argument cannot be read.
        /// </summary>
        private bool ParseNextFunction(int nAbsPos, out string strFunction, List<string> listParams, List<bool> listFunction, List<int> listPositions, List<int> listSizes)
        {
            strFunction = "";
            listParams.Clear();
            listFunction.Clear();
            listPositions.Clear();
            listSizes.Clear();
            TrimLeft();

            if (_nCurIndex >= _strFormula.Length)
                return false;

            // Only one leading '=' is skipped, so the same reader works for a whole cell formula
            // and for an argument text.
            if (_strFormula[_nCurIndex] == '=')
                _nCurIndex++;

            strFunction = ParseFunctionName();
            TrimLeft();
            if (_nCurIndex >= _strFormula.Length)
                return false;

            TrimLeft();
            if (_nCurIndex >= _strFormula.Length)
                return false;

            if (_strFormula[_nCurIndex] != '(')
                return false;
            _nCurIndex++;


            // An empty argument list, as in NAME(), records nothing and returns true.
            while (_nCurIndex < _strFormula.Length && _strFormula[_nCurIndex] != ')')
            {   int nOldIndex = _nCurIndex;
                string strParam = "";
                bool bFunction = false;
                bool isIDComma = false;
                // Recorded before the argument is read, so the position includes any leading
                // spaces of the argument.
                listPositions.Add(_nCurIndex + nAbsPos);
                // An argument that does not start at a comma is followed by its own separator,
                // which is consumed below. One that starts at a comma is an empty argument whose
                // comma ParseParameter consumes. For f(1,,2) this gives 1, an empty text, then 2.
                if(_strFormula[_nCurIndex] != ',')
                    isIDComma = true;

                if (!ParseParameter(out strParam, out bFunction))
                    return false;
                listParams.Add(strParam);

                listFunction.Add(bFunction);

                // A reader call that consumed nothing would repeat forever, so it ends the parse.
                if (nOldIndex == _nCurIndex)
                    return false;
                // The length runs from the recorded position to the end of the argument, before
                // its separating comma. An empty argument's length is 1, its comma.
                listSizes.Add(_nCurIndex - nOldIndex);

                // The closing parenthesis is consumed here, leaving the cursor just after the
                // call.
                if (_strFormula[_nCurIndex] == ')')
                {   _nCurIndex++;
                    break;
                }

                // In f(1,) the comma is consumed here and the loop then stops at ')', recording no
                // empty last argument and leaving the parenthesis unconsumed.
                if (isIDComma&&_strFormula[_nCurIndex] == ',')
                {   _nCurIndex++;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Start index and length of a piece of formula text.
        /// </summary>
        internal class EntryPosition
        {
            public int Position;
            public int Length;
            public EntryPosition(int pos, int len)
            {   Position = pos;
                Length = len;
            }
        }

        /// <summary>
        /// One reference to a correlation matrix or copula found in a formula. It holds the cell,
        /// the zero-based index into the matrix, and where the whole call, its matrix argument and
        /// its index argument sit in the formula text.
        /// </summary>
        internal class CorrEntry
        {   public Excel.Range Position;
            /// <summary>
            /// Zero-based: the formula's one-based index minus one. Copulas read no index, so
            /// theirs is -1.
            /// </summary>
            public int Index;
            public EntryPosition PosInForm;
            public EntryPosition MatrixPosInForm;
            public EntryPosition IndexPosInForm;
            /// <summary>
            /// Instance name and matrix address as resolved by ParseCorrelation, the same two parts
            /// that make up the dictionary key.
            /// </summary>
            public string _strName = "";
            public string _strRange = "";
            public Correlations.CorrelationType _nCorrType;
            public Correlations.ArchimedeanType _nArchType;
            public double _fFreedom = 1.0;
            public Correlations.Reflex _nReflex;
            public CorrEntry(Excel.Range Pos, int Ind, 
                EntryPosition posInForm, EntryPosition matrixPosInForm, EntryPosition indexPosInForm,
                string strName, string strRange, Correlations.CorrelationType nCorrType, Correlations.ArchimedeanType nArchType, double fFreedom,
                Correlations.Reflex nReflex)
            {   Position = Pos;
                Index = Ind;
                PosInForm = posInForm;
                MatrixPosInForm = matrixPosInForm;
                IndexPosInForm = indexPosInForm;
                _strName = strName;
                _strRange = strRange;
                _nCorrType = nCorrType;
                _nArchType = nArchType;
                _fFreedom = fFreedom;
                _nReflex = nReflex;
            }
        }

        internal class Utils
        {
            /// <summary>
            /// Two ranges are equal when their external absolute A1 addresses match as strings,
            /// which takes workbook and sheet into account. The comparison is ordinal and
            /// case-sensitive.
            /// </summary>
            public static bool Equals(Excel.Range r1, Excel.Range r2)
            {

                string str2 = r1.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                string str1 = r2.Address[true, true, Excel.XlReferenceStyle.xlA1, true];

                return str2 == str1;

            }

        }

        /// <summary>
        /// Reads one argument at the cursor and stops at the comma or ')' that follows it, or just
        /// past a closing quote. Returns false only when the text ends before anything is read.
        /// bFunction reports whether the argument begins with a psi-prefixed name.
        /// </summary>
        private bool ParseParameter(out string strParam, out bool bFunction)
        {   strParam = "";
            bFunction = false;
            
            TrimLeft();

            if (_nCurIndex >= _strFormula.Length)
                return false;

            // A comma here means an empty argument: the comma is consumed and an empty text
            // returned.
            if (_strFormula[_nCurIndex] == ',')
            {
                _nCurIndex++;
                return true;
            }

            TrimLeft();
            // An empty last argument; the ')' is left for the caller.
            if (_strFormula[_nCurIndex] == ')')
                return true;

            // Quoted strings keep both quotes. A doubled quote inside is kept as one quote
            // character and the string continues, so "a""b" is read as "a"b".
            if (_strFormula[_nCurIndex] == '"')
            {
                strParam += _strFormula[_nCurIndex];
                _nCurIndex++;

                while (_nCurIndex < _strFormula.Length)
                {   if (_strFormula[_nCurIndex] == '"')
                    {   _nCurIndex++;
                        strParam += '"';                        
                        // Peeks at the next character: a second quote is skipped by the increment
                        // below and the string goes on, while anything else ends it.
                        if (_nCurIndex < _strFormula.Length && _strFormula[_nCurIndex] == '"')
                        {}
                        else
                            break;
                    }
                    else
                        strParam += _strFormula[_nCurIndex];
                    _nCurIndex++;
                }
            }
            else if (_strFormula[_nCurIndex] == '{')
            {
                // Brace depth. Characters are copied while inside braces, including the closing
                // one, and reading stops at the first ',' or ')' at depth zero, so nested
                // constants stay in one argument.
                int count = 0;
                while (_nCurIndex < _strFormula.Length)
                {   if(_strFormula[_nCurIndex] == '{')
                        count++;
                    else if(_strFormula[_nCurIndex] == '}')
                        count--;

                    if(count != 0 || _strFormula[_nCurIndex] == '}')
                        strParam += _strFormula[_nCurIndex];
                    else if (_strFormula[_nCurIndex] == ',' || _strFormula[_nCurIndex] == ')')
                        break;
                    _nCurIndex++;
                }
            }
            else
            {
                // Plain argument, copied until a ',' or ')' outside single quotes, so a sheet
                // reference such as 'A, B'!C1 stays in one argument.
                bool in_quote = false;

                while (_nCurIndex < _strFormula.Length)
                {   if (_strFormula[_nCurIndex] == '\'')
                    {   strParam += _strFormula[_nCurIndex];
                        in_quote = !in_quote;
                    }
                    else if(in_quote)
                    {   strParam += _strFormula[_nCurIndex];
                    }
                    else if (_strFormula[_nCurIndex] == '(')
                    {	// crazy function!!!
						// A '(' starts a nested call or group, copied whole up to its matching ')'
						// by tracking depth; parentheses inside single or double quotes do not
						// count. In SUM(1,(2)) the copy from its '(' takes (1,(2)) and stops on
						// the last ')', which the outer increment then steps over.
						bool bParentheseQuote = false;
						bool bQuote = false;
                        int level = 0;
                        while (_nCurIndex < _strFormula.Length)
                        {
                            strParam += _strFormula[_nCurIndex];
                            if (bParentheseQuote)
                            {	bParentheseQuote = _strFormula[_nCurIndex] != '\''; //because can have smthn like (....'(' ) 
                            }
							else if(bQuote)
							{	bQuote = _strFormula[_nCurIndex] != '"';
							}
                            else
                            {   if (_strFormula[_nCurIndex] == '(')
                                    level++;
                                else if (_strFormula[_nCurIndex] == ')')
                                    level--;
                                else if (_strFormula[_nCurIndex] == '\'')
                                    bParentheseQuote = true;						
							    else if(_strFormula[_nCurIndex] == '"')
								    bQuote = true;
                                // Checked after every unquoted character, but depth is already 1
                                // after the opening '(', so only the matching ')' ends the copy.
                                if (level == 0)
                                    break;
                            }
                            _nCurIndex++;
                        }
                    }
                    else
                    {   if (_strFormula[_nCurIndex] == ',' || _strFormula[_nCurIndex] == ')')
                            break;
                        strParam += _strFormula[_nCurIndex];
                    }
                    _nCurIndex++;
                }
            }

			// check if this is statistic or function
			bFunction = false;
			string param = "";
			// Extracts the leading identifier: letters, with digits allowed after the first
			// character, up to '(' or the end. Any other character before that point clears it, so
			// "x", A1+1 and 'S'!A1 all count as having no identifier.
			for(int i = 0; i < strParam.Length; i++)
            {   if(Char.IsLetter(strParam[i]) || (i != 0 && Char.IsDigit(strParam[i])))
					param += strParam[i];
				else if(strParam[i] == '(')
					break;
				else
				{	param = "";
					break;
				}
            }

			// An argument is flagged as a psi call when that identifier is longer than three
			// characters and starts with psi in any case. PsiShift(2) and PSIseed(1) qualify,
			// Psi(1) and SUM(A1) do not, and a bare name such as PsiData with no parentheses
			// qualifies too.
			if(param.Length > 3)
			{	if(param[0] == 'P' || param[0] == 'p')
				{	if(param[1] == 'S' || param[1] == 's')
					{	if(param[2] == 'I' || param[2] == 'i')
						{	bFunction = true;
						}
					}
				}
			}
            return true;
        }

        /// <summary>
        /// Reads str as a worksheet range and appends one value per cell, in order. Numbers go in
        /// directly, and text starting with &lt;dist adds the list DecodeSIP returns. Other text
        /// sets error and returns false, which the caller treats as final. Any exception returns
        /// false with error unset, which the caller takes to mean str is not a range.
        /// </summary>
        private bool GetDistRange(string str, List<double> arrParams, out bool error)
        {   error = false;
            Excel.Worksheet wksAct = Global.Application.ActiveSheet;
            bool setW = false;
            // A reference without a sheet resolves on the active sheet. When the formula's cell is
            // on another sheet, that sheet is activated for the lookup and the original is
            // reactivated in the finally block.
            if(_curRange != null && _curRange.Worksheet.Name != wksAct.Name)
            {   setW = true;
                Global.DisableScreenUpdating();
            }
            Excel.Range rngRes = null;
            try
            { 
                    if (setW)
                        _curRange.Worksheet.Activate();

                    rngRes = Global.Application.Range[str];

                // Range items are one-based and run across each row before the next.
                for (int i = 1; i <= rngRes.Count; i++)
                {
                    string strParam = rngRes[i].Value2.ToString();
                    double fParam;
                    if (!double.TryParse(strParam, out fParam))
                    {
                        if (!strParam.StartsWith("<dist"))
                        {
                            //no correlations or psi-functions in distribution ranges
                            error = true;
                            return false;
                        }
                        else
                        {   try
                            {   double[] arr = Global.ResourceLocator.DecodeSIP(strParam);
                                // A null result means the text could not be decoded as sample
                                // values, and it is treated like other text.
                                if(arr != null)
                                {   foreach(double d in arr)
                                    {   arrParams.Add(d);
                                    }
                                }
                                else
                                {   //no correlations or psi-functions in distribution ranges
                                    error = true;
                                    return false;
                                }
                            }
                            catch
                            {   return false;
                            }
                        }
                    }
                    else
                        arrParams.Add(fParam);
                }
          
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {   if (rngRes != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(rngRes)) System.Runtime.InteropServices.Marshal.ReleaseComObject(rngRes);
                if(setW)   
                    wksAct.Activate();
            }
        }

        /// <summary>
        /// Resolves one argument text to a list of numbers, replacing what arrParams held. A psi
        /// call is evaluated by the spreadsheet and must give one number. Anything else is tried as
        /// a range, then as an array constant, then as a literal number, and last as a formula
        /// evaluated on the sheet of the cell being parsed. Array elements are resolved the same
        /// way and flattened in order. Returns false when none of these yields numbers.
        /// </summary>
        private bool GetDistParam(string strParam, bool bFunction, List<double> arrParams)
        {
            arrParams.Clear();
            if (bFunction)  //recursive functions
            {   
                try
                {   strParam = Global.Application.Evaluate("=" + strParam).ToString();
					double fParam;
					if(!double.TryParse(strParam, out fParam))
						return false;
					else
					{	arrParams.Add(fParam);
						return true;
					}
                }
                catch
                {   return false;
                }
            }

            bool error; //for ranges
            // error is set only when the text is a range holding unusable text, and then the other
            // interpretations are not tried.
            if (!GetDistRange(strParam, arrParams, out error))
            {   
                if(error)
                    return false;
                else
                {   List<string> vParams = new List<string>();
                    List<bool> vFunctions = new List<bool>();
                    // A separate parser is used because ParseArray overwrites the cursor and text.
                    // The elements are then resolved on this instance, so _curRange still applies.
                    // For {1,{2,3}} the values 1, 2 and 3 are appended in that order.
                    Parser vParser = new Parser();
                    if (vParser.ParseArray(strParam, vParams, vFunctions))
                    {   List<double> arr = new List<double>();
                        for (int i = 0; i < vParams.Count; i++)
                        {   if (!GetDistParam(vParams[i], vFunctions[i], arr))
                                return false;
                            for (int j = 0; j < arr.Count; j++)
                            {   arrParams.Add(arr[j]);
                            }
                        }
                    }
                    else
                    {   double fParam;
                        if (!double.TryParse(strParam, out fParam))
                        {   // if this param is not a number - just evaluate it between spreadsheets
                            // maybe some macro functions are need here
                            bool bSameSheet = _curRange == null || _curRange.Worksheet.Name == Global.Application.ActiveSheet.Name;
                            if (bSameSheet)
                            {   try
                                {   strParam = Global.Application.Evaluate("=" + strParam).ToString();
                                }
                                catch
                                {   return false;
                                }
                            }
                            else
                            {   bool bScreenUpdating = Global.Application.ScreenUpdating;
                                Excel.Worksheet act = Global.Application.ActiveSheet;
                                try
                                {   Global.Application.ScreenUpdating = false;
                                    _curRange.Worksheet.Activate();
                                    strParam = Global.Application.Evaluate("=" + strParam).ToString();
                                }
                                catch
                                {   return false;
                                }
                                finally
                                {   act.Activate();
                                    Global.Application.ScreenUpdating = bScreenUpdating;
                                }
                            }

                            // The evaluated result must still be a number, so a text result fails
                            // the argument.
                            if (!double.TryParse(strParam, out fParam))
                                return false;
                        }
                        arrParams.Add(fParam);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds one argument to a distribution. An empty argument appends NaN, which keeps later
        /// arguments at their positions. A nested control function writes into fixed slots of
        /// controlParams and the parallel text list, so both must already hold at least ten
        /// entries. Other arguments are resolved by GetDistParam and all their values appended, so
        /// a range argument can contribute several parameters.
        /// </summary>
        private bool AddDistParam(string strParam, bool bFunction, List<double> distParams, 
            List<double> controlParams, List<string> controlStringParams)
        {
            if (strParam == "")
            {   distParams.Add(double.NaN);
                return true;
            }

            if (bFunction)  // special functions set control parameters
            {   

                // The argument text starts with the control call itself. A fresh parser therefore
                // reads it from index 0 without moving this one's cursor.
                Parser vParser = new Parser();           
                List<string> vParams = new List<string>();
                List<bool> vFunctions = new List<bool>();
                List<int> vPositions = new List<int>();
                List<int> vSizes = new List<int>();

                string strFunction;
                if (!vParser.ParseFunctionFromCurIndex(strParam, out strFunction, 0, vParams, vFunctions, vPositions, vSizes))
                {
                    return false;
                }
                // Names are matched in lower case, so PsiShift and PSISHIFT select the same
                // branch.
                strFunction = strFunction.ToLower();
                // Arguments 1, 2 and 3 go to slots 1, 2 and 8. An empty first argument resets its
                // slot to -1e30, an empty second to 1e30 and an empty third to 0, each clearing
                // its text.
                if (strFunction == "psitruncate")
                {
                    List<double> arr = new List<double>();
                    if (vParams.Count >= 1)
                    {
						if(vParams[0]=="")
						{	controlParams[1] = -1e30;	
							controlStringParams[1] = "";
						}
						else
						{
							// Each non-empty argument is resolved recursively. Only its first
							// value is stored, together with the argument text.
							if (!GetDistParam(vParams[0], vFunctions[0], arr))
								return false;
							if (arr.Count >= 0)
							{
								controlParams[1] = arr[0];
                                controlStringParams[1] = vParams[0];
							}
						}
                    }
                    if (vParams.Count >= 2)
                    {
						if(vParams[1]=="")
						{	controlParams[2] = 1e30;	
							controlStringParams[2] = "";
						}
						else
						{

							if (!GetDistParam(vParams[1], vFunctions[1], arr))
								return false;
							if (arr.Count >= 0)
							{
								controlParams[2] = arr[0];
                                controlStringParams[2] = vParams[1];
							}
						}
                    }
                    if (vParams.Count >= 3)
                    {
						if(vParams[2]=="")
						{	controlParams[8] = 0.0;	
							controlStringParams[8] = "";
						}
						else
						{

							if (!GetDistParam(vParams[2], vFunctions[2], arr))
								return false;
							if (arr.Count >= 0)
							{
								controlParams[8] = arr[0];
                                controlStringParams[8] = vParams[2];
								// Slot 8 is held between -3 and 3: 5 becomes 3, -4 becomes -3, and
								// exactly 3 stays 3.
								if(controlParams[8] < -3)
									controlParams[8] = -3;
								else if(controlParams[8] >= 3)
									controlParams[8] = 3;
							}
						}
                        return true;
                    }                 
                    

                    return true;
                }
                else if (strFunction == "psishift")
                {
                    // Single-argument control functions fill one slot each with the first value of
                    // their argument and its text: PsiShift slot 0, PsiSeed slot 3, PsiLock slot 7
                    // and PsiBaseCase slot 6. Extra arguments are ignored, and a call with none
                    // leaves the slots unchanged.
                    if (vParams.Count >= 1)
                    {
                        List<double> arr = new List<double>();
                        if (!GetDistParam(vParams[0], vFunctions[0], arr))
                            return false;
                        if (arr.Count >= 0)
                        {
                            controlParams[0] = arr[0];
                            controlStringParams[0] = vParams[0];
                        }
                    }
                    return true;
                }
                else if (strFunction == "psiseed")
                {
                    if (vParams.Count >= 1)
                    {
                        List<double> arr = new List<double>();
                        if (!GetDistParam(vParams[0], vFunctions[0], arr))
                            return false;
                        if (arr.Count >= 0)
                        {
                            controlParams[3] = arr[0];
                            controlStringParams[3] = vParams[0];
                        }
                    }
                    return true;
                }
                else if (strFunction == "psilock")
                {
                    if (vParams.Count >= 1)
                    {
                        List<double> arr = new List<double>();
                        if (!GetDistParam(vParams[0], vFunctions[0], arr))
                            return false;
                        if (arr.Count >= 0)
                        {
                            controlParams[7] = arr[0];
                            controlStringParams[7] = vParams[0];
                        }
                    }
                    return true;
                }
                else if (strFunction == "psibasecase")
                {
                    if (vParams.Count >= 1)
                    {
                        List<double> arr = new List<double>();
                        if (!GetDistParam(vParams[0], vFunctions[0], arr))
                            return false;
                        if (arr.Count >= 0)
                        {
                            controlParams[6] = arr[0];
                            controlStringParams[6] = vParams[0];
                        }
                    }
                    return true;
                }
                else if (strFunction == "psicensor")
                {
                    // PsiCensor follows the same pattern as PsiTruncate on slots 4, 5 and 9; empty
                    // arguments reset them to -1e30, 1e30 and 0.
                    List<double> arr = new List<double>();
                    if (vParams.Count >= 1)
                    {
						if(vParams[0]=="")
						{	controlParams[4] = -1e30;	
							controlStringParams[4] = "";
						}
						else
						{
							if (!GetDistParam(vParams[0], vFunctions[0], arr))
								return false;
							if (arr.Count >= 0)
							{
								controlParams[4] = arr[0];
                                controlStringParams[4] = vParams[0];
							}
						}
                    }
                    if (vParams.Count >= 2)
                    {
						if(vParams[1]=="")
						{	controlParams[5] = 1e30;	
							controlStringParams[5] = "";
						}
						else
						{

							if (!GetDistParam(vParams[1], vFunctions[1], arr))
								return false;
							if (arr.Count >= 0)
							{
								controlParams[5] = arr[0];
                                controlStringParams[5] = vParams[1];
							}
						}
                    }
					if (vParams.Count >= 3)
                    {
						if(vParams[2]=="")
						{	controlParams[9] = 0.0;	
							controlStringParams[9] = "";
						}
						else
						{
							if (!GetDistParam(vParams[2], vFunctions[2], arr))
								return false;
							if (arr.Count >= 0)
							{
								controlParams[9] = arr[0];
                                controlStringParams[9] = vParams[2];
								// Slot 9 is held between 0 and 3: -1 becomes 0 and 7 becomes 3.
								if(controlParams[9] < 0)
									controlParams[9] = 0;
								else if(controlParams[9] >= 3)
									controlParams[9] = 3;
							}
						}
                    }
                    return true;
                }
            }
            {   List<double> arr = new List<double>();
                // Reached for ordinary arguments and for psi calls with any other name, which the
                // spreadsheet evaluates to a single number.
                if (!GetDistParam(strParam, bFunction, arr))
                    return false;

                for (int i = 0; i < arr.Count; i++)
                {
                    distParams.Add(arr[i]);
                }
            }
            return true;
        }

        /// <summary>
        /// Cell whose formula is being parsed, set only for the duration of a ParseDistribution
        /// call so unqualified references resolve on that cell's sheet. Null means the active sheet
        /// is used.
        /// </summary>
        Excel.Range _curRange = null;
        /// <summary>
        /// Parses the cell's own formula and discards the rebuilt text.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public RiskSolver.RSE.Distribution ParseDistribution(Excel.Range r)
        {   string s;
            return ParseDistribution(r, out s);
        }
        /// <summary>
        /// Parses the given formula text as if it were in cell r, so references resolve on r's
        /// sheet.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public RiskSolver.RSE.Distribution ParseDistribution(Excel.Range r, string strFormula)
        {   _curRange = r;
            string s;
            RiskSolver.RSE.Distribution result = ParseDistribution(strFormula, out s);
            _curRange = null;
            return result;
        }
        /// <summary>
        /// Parses r's formula. strOutFormula receives the matched call rebuilt as =Name(arg1,
        /// arg2).
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public RiskSolver.RSE.Distribution ParseDistribution(Excel.Range r, out string strOutFormula)
        {   _curRange = r;
            RiskSolver.RSE.Distribution result = ParseDistribution(r.Formula.ToString(), out strOutFormula);
            _curRange = null;
            return result;
        }

        /// <summary>
        /// Tries each occurrence of psi in the text, left to right, and returns the first that
        /// parses into a valid distribution, or null. After a rejected candidate the text is cut
        /// just past that psi and the search repeats. Argument positions in _listPositions are
        /// therefore relative to the remaining text, not the original formula.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        private RiskSolver.RSE.Distribution ParseDistribution(string strFormula, out string strOutFormula)
        {   
            strOutFormula= "";
            while(strFormula != "")
            {   int nIndex = strFormula.ToLower().IndexOf("psi");
                if (nIndex < 0)
                    return null;
                _listParams.Clear();
                _listFunction.Clear();
                _listPositions.Clear();
                _listSizes.Clear();
                _listControlParams.Clear();
                string strFunction;
                if(!ParseFunctionFromCurIndex(strFormula, out strFunction, nIndex, _listParams, _listFunction, _listPositions, _listSizes))
                {   strFormula = strFormula.Substring(nIndex + 3);
                    continue;
                }

                // Arguments are joined with a comma and a space, so =PsiNormal(0,1) comes out as
                // =PsiNormal(0, 1).
                strOutFormula = "=" + strFunction + "(";
                for(int i=0; i<_listParams.Count; i++)
                {   if(i != 0)
                        strOutFormula += ", " + _listParams[i];
                    else
                        strOutFormula += _listParams[i];
                }
                strOutFormula += ')';

                DistributionProperty dp = null;
                _bAltForm = false;
                try
                {   dp = new DistributionProperty();

                    // Setting the name on the property object selects the distribution type. A
                    // name it does not know leaves the type Uninitialized or throws, and either
                    // way this candidate is skipped.
                    dp.FcnName = strFunction;
                    if(dp.DistType == Distribution_Type.Uninitialized)
                    {   strFormula = strFormula.Substring(nIndex + 3);
                        continue;
                    }

                    // Matching the alternative name, in any case, switches to name and value pairs
                    // below.
                    _bAltForm = String.Compare(dp.AltFcnName, strFunction, true) == 0;

                }
                catch
                {   if (dp != null)
                    {   dp.Dispose();
                        strFormula = strFormula.Substring(nIndex + 3);
                        continue;
                    }
                    // Reached only when the property object itself could not be created, which
                    // ends the search.
                    return null; // we don't know the function here                
                }

                List<double> arrDistParams = new List<double>();
                List<double> arrControlParams = new List<double>();

                RiskSolver.RSE.Distribution dist=null;
                try
                {   dist = new RiskSolver.RSE.Distribution();
                    dist.DistType = dp.DistType;

                    // Sample-data distributions take their values straight from the first argument
                    // and return without control parameters.
                    if (dist.DistType == Distribution_Type.Slurp)
                    {   double[] arrValues = null;
                        try
                        {   Excel.Range rngData = Global.Application.Range[_listParams[0]];
                            // Cells are read in order; blank cells and other text that is not a
                            // number become 0, and a cell holding encoded samples supplies the values.
                            double[] arrData = new double[rngData.Cells.Count];
                            for (int i = 0; i < arrData.Length; i++)
                            {   object val = rngData.Cells[i + 1].Value2;
                                if (val != null)
                                {   string strVal = val.ToString();
                                    if (!double.TryParse(strVal, out arrData[i]))
                                    {   if (strVal.Length > 6 && String.Compare(strVal.Substring(0, 6), "<dist ") == 0)
                                        {   try
                                            {   arrValues = Global.ResourceLocator.DistDecode(strVal);
                                                continue;
                                            }
                                            catch
                                            {   arrData[i] = 0.0;
                                                continue;
                                            }
                                        }
                                        arrData[i] = 0.0;
                                    }
                                }
                                else
                                    arrData[i] = 0.0;
                            }
                            if (arrValues == null)
                                arrValues = arrData;
                        }
                        catch
                        {
                        }

                        // An array constant such as {1,2,3} replaces the values from the range
                        // read; each element is evaluated and parsed as a number.
                        if (_listParams[0].Length > 2 && _listParams[0][0] == '{' && _listParams[0][_listParams[0].Length - 1] == '}')
                        {   Parser vParser = new Parser();
                            List<string> vParams = new List<string>();
                            List<bool> vFunctions = new List<bool>();
                            vParser.ParseArray(_listParams[0], vParams, vFunctions);
                            double[] arrArray = new double[vParams.Count];
                            for (int i = 0; i < vParams.Count; i++)
                            {   string strVal = Global.EvaluateFormula(vParams[i]);
                                arrArray[i] = double.Parse(Global.EvaluateFormula(strVal));
                            }
                            arrValues = arrArray;
                        }

                        dist.NumParams = arrValues.Length;
                        for (int i = 0; i < arrValues.Length; i++)
                            dist.Params[i] = arrValues[i];

                        dp.Dispose();
                        return dist;
                    }

                    // Starts from the distribution's current control values, so only slots a
                    // nested control function sets are changed.
                    for (int i = 0; i < dist.NumControlParams; i++)
                    {   arrControlParams.Add(dist.ControlParams[i]);
                        _listControlParams.Add(((double)dist.ControlParams[i]).ToString());
                    }

                    bool bParamsOk = true;
                    for (int i = 0; i < _listFunction.Count; i++)
                        if (!AddDistParam(_listParams[i], _listFunction[i], arrDistParams, arrControlParams, _listControlParams) && !_listFunction[i])
                        {   bParamsOk = false;
                            break;
                        }
                    if (!bParamsOk)
                    {   strFormula = strFormula.Substring(nIndex + 3);
                        continue;
                    }

                     // Positional form. The parameter count is the number of values collected,
                     // which can exceed the argument count when a range or array contributes
                     // several. NaN entries from empty arguments are not written, so those slots
                     // keep whatever the distribution holds.
                     if (!_bAltForm)
                    {
                                dist.NumParams = arrDistParams.Count;
                                for (int i = dist.NumParams - 1; i >= 0; i--)
                                {
                                    if (!double.IsNaN(arrDistParams[i]))
                                    {
                                        dist.Params[i] = arrDistParams[i];
                                    }
                                }
                    }
                    else
                    {   int numCount = 0;
                        // Only arguments that are not psi calls count, so control calls may sit
                        // anywhere among the pairs.
                        for (int i = 0; i < _listFunction.Count; i++)
                        {   if (!_listFunction[i])
                                numCount++;
                        }

                        // An odd count cannot form name and value pairs, so the formula is
                        // rejected outright.
                        if ((numCount % 2) != 0) // should be paires
                            return null;

                        
                                // Defaults come from the property object, one name per alternative
                                // parameter with a NaN value. The formula's own pairs then
                                // overwrite them by position.
                                _strAltFunctionName = dp.AltFcnName;
                                _listAltParams.Clear();
                                _listAltParamValues.Clear();
                                for(int i=0; i < dp.NumAltParams; i++)
                                {   _listAltParams.Add(dp.ParamAltNames[i]);
                                    _listAltParamValues.Add(double.NaN);
                                }

                                string[] arrParamNames = new string[numCount / 2];
                                double[] arrParamValues = new double[numCount / 2];

                                // Walks the arguments two at a time, skipping psi calls. With
                                // plain arguments a, b, c and d the pairs are (a, b) and (c, d): a
                                // and c become names, and b and d are parsed as values.
                                for (int i = 0, j = 0; i < _listParams.Count; )
                                {
                                    if (!_listFunction[i])
                                    {
                                        if (_listAltParams.Count > j)
                                            _listAltParams[j] = _listParams[i];
                                        arrParamNames[j] = _listParams[i++];
                                        string str = _listParams[i++];

                                        List<double> arrP = new List<double>();
                                        double fP;
                                        // A value that is not a literal number is resolved as a
                                        // range, array or formula. It is accepted only if it
                                        // yields exactly one non-NaN number; otherwise NaN is
                                        // passed on.
                                        bool bFlag = double.TryParse(str, out fP);
                                        if (!bFlag && GetDistParam(str, false, arrP))
                                        {
                                            if (arrP.Count == 1)
                                            {
                                                fP = arrP[0];
                                                bFlag = !double.IsNaN(fP);
                                            }
                                        }
                                        if (bFlag)
                                        {
                                            arrParamValues[j] = fP;
                                            if (_listAltParamValues.Count > j)
                                                _listAltParamValues[j] = fP;
                                        }
                                        else
                                            arrParamValues[j] = double.NaN;

                                        j++;
                                    }
                                    else
                                        i++;
                                }

                                // now if we need some checks, etc. - do it in translate
                                try
                                {
                                    // Checking and mapping the pairs is left to TranslateAlts. An
                                    // exception there is swallowed, and the distribution still
                                    // goes on to the argument check below.
                                    dist.TranslateAlts(arrParamNames, arrParamValues);
                                }
                                catch { // don't throw
                                }
                    }
                    // Copied back after all arguments were processed, so values set by nested
                    // control functions take effect.
                    for (int i = arrControlParams.Count-1; i >= 0; i--)
                        dist.ControlParams[i] = arrControlParams[i];
                    // A distribution whose arguments are not valid is skipped, and the search
                    // moves to the next psi in the text.
                    if (!dist.ArgsValid)
                    {   strFormula = strFormula.Substring(nIndex + 3);
                        continue;
                    }
                    
                    dp.Dispose();
                    return dist;
                }
                catch
                {   if (dist != null)
                    {   dist.Dispose();
                        strFormula = strFormula.Substring(nIndex + 3);
                        continue;
                    }
                    return null;
                }
                
            }
            return null;
        }

        /// <summary>
        /// Parses the first call in the cell's formula, starting at index 0.
        /// </summary>
        public bool ParseFunction(Excel.Range rngAddress, out string strFunction, List<string> listParams, List<bool> listFunction, List<int> listPositions, List<int> listSizes)
        {            
            _nCurIndex=0;
            _strFormula = rngAddress.Formula.ToString();
            return ParseFunction(_strFormula, 0, out strFunction, listParams, listFunction, listPositions, listSizes);
        }

        /// <summary>
        /// Same as the range overload, for a formula string.
        /// </summary>
        public bool ParseFunction(string rngAddress, out string strFunction, List<string> listParams, List<bool> listFunction, List<int> listPositions, List<int> listSizes)
        {
            _nCurIndex = 0;
            _strFormula = rngAddress;
            return ParseFunction(_strFormula, 0, out strFunction, listParams, listFunction, listPositions, listSizes);
        }

        /// <summary>
        /// Parses the cell's formula starting at the given index instead of 0.
        /// </summary>
        public bool ParseFunctionFromCurIndex(Excel.Range rngAddress, out string strFunction, int nCurIndex, List<string> listParams, List<bool> listFunction, List<int> listPositions, List<int> listSizes)
        {
            _nCurIndex = nCurIndex;
            _strFormula = rngAddress.Formula.ToString();
            return ParseFunction(_strFormula, 0, out strFunction, listParams, listFunction, listPositions, listSizes);
        }

        /// <summary>
        /// Parses the call that starts at nCurIndex in strFormula; recorded positions are indexes
        /// into strFormula.
        /// </summary>
        public bool ParseFunctionFromCurIndex(string strFormula, out string strFunction, int nCurIndex, List<string> listParams, List<bool> listFunction, List<int> listPositions, List<int> listSizes)
        {
            _nCurIndex = nCurIndex;
            _strFormula = strFormula;
            return ParseNextFunction(0, out strFunction, listParams, listFunction, listPositions, listSizes);
        }

        /// <summary>
        /// Skips spaces only; tabs and line breaks are treated as content.
        /// </summary>
        private void TrimLeft()
        {
            while (_nCurIndex < _strFormula.Length)
            {
                if (_strFormula[_nCurIndex] != ' ')
                    break;
                _nCurIndex++;
            }
        }

        /// <summary>
        /// Returns the run of letters and digits at the cursor after skipping spaces. An underscore
        /// or dot ends the name, so for a name containing one the caller finds no '(' after it and
        /// returns false.
        /// </summary>
        private string ParseFunctionName()
        {
            string str = "";
            while (_nCurIndex < _strFormula.Length)
            {
                if (_strFormula[_nCurIndex]!=' ')
                    break;
                _nCurIndex++;
            }

            while (_nCurIndex < _strFormula.Length)
            {
                if (!Char.IsLetterOrDigit(_strFormula[_nCurIndex]))
                    break;
                str = str + _strFormula[_nCurIndex];
                _nCurIndex++;
            }

            return str;
        }

        /// <summary>
        /// Splits an array constant into its elements. Apart from spaces, the text must begin and
        /// end with braces, or false is returned. Elements are read with ParseParameter, so each
        /// carries its psi flag, and an empty element between two commas yields an empty text:
        /// {1,,3} gives 1, an empty text and 3.
        /// </summary>
        public bool ParseArray(string str, List<string> arrElements, List<bool>arrFunctions)
        {   arrElements.Clear();
            arrFunctions.Clear();
            for(int i=0; i < str.Length; i++)
            {   if(str[i] == ' ')
                    continue;
                else if(str[i] == '{')
                {   str = str.Substring(i+1);
                    break;
                }
                else 
                    return false;
            }

            for(int i=str.Length-1; i >= 0; i--)
            {   if(str[i] == ' ')
                    continue;
                else if(str[i] == '}')
                {   str = str.Substring(0, i);
                    break;
                }
                else 
                    return false;
            }

            // Overwrites this parser's cursor and text, which is why callers use a separate
            // instance.
            _nCurIndex = 0;
            _strFormula = str;
            for (; ; )
            {   string param;
                bool bFunction;
                // Same separator rule as the function argument loop: an element that did not start
                // at a comma has its following comma consumed here.
                bool bComma = _strFormula[_nCurIndex] != ',';
                if (!ParseParameter(out param, out bFunction))
                    return false;
                arrElements.Add(param);
                arrFunctions.Add(bFunction);
                // Ends when the cursor reaches the end of the element text, since there is no
                // closing parenthesis to stop at.
                if (_strFormula.Length == _nCurIndex)
                    break;
                if (bComma && _strFormula[_nCurIndex] == ',')
                    _nCurIndex++;
            }

            return true;
        }

        //used only in files with Psi
        internal static string GetCorrMatVisibleName(Excel.Range rngAddress, Excel.Range rngMat, String strInstanceName)
        {   string strName = Global.ResourceLocator.GetRangeName(rngMat.Address[true, true, Excel.XlReferenceStyle.xlA1, false]);

            // Builds the dictionary key for a matrix: the resource locator's name for the matrix
            // address, prefixed by the instance name and separator when one is given. The instance
            // argument is evaluated by the spreadsheet. If it refers to cells, the top-left cell's
            // value becomes the name, looked up on rngAddress's sheet when the argument has no
            // sheet. A non-error result that is not a range is used as text, and a throw or error
            // result keeps the argument text.
            if (strInstanceName != "")
            {   string strFormulaName = strInstanceName;
                try
                {   object obj = Global.Application.Evaluate("=" + strFormulaName);
                    if (!Global.IsOLEError(obj))
                    {   if(obj is Excel.Range)
                        {   if (strFormulaName.IndexOf("!") < 0 && rngAddress != null)
                            {   obj = Global.Application.Evaluate("='" + rngAddress.Worksheet.Name + "'!" + strFormulaName);
                                if(obj is Excel.Range)
                                {   object val = ((Excel.Range)obj).Cells[1, 1].Value2;
                                    strFormulaName = val == null ? "" : val.ToString();
                                }
                                else
                                    strFormulaName = obj.ToString();
                            }
                            else
                            {   obj = ((Excel.Range)obj).Cells[1, 1].Value2;
                                if (obj != null)
                                    strFormulaName = obj.ToString();
                            }
                        }
                        else
                            strFormulaName = (string)(obj.ToString());
                    }
                }
                catch
                {
                }
                // An instance cell that is blank gives an empty name, and then no prefix is added.
                if (strFormulaName != "")
                    strName = strFormulaName + CorNameLocDelimiter + strName;
            }
            return strName;
        }

        /// <summary>
        /// Reads one call at the current cursor of strFormula and records it if it is a correlation
        /// matrix or copula reference. Arguments flagged as psi calls are parsed first, each by a
        /// fresh parser given its own start position. Correlation calls nested at any depth are
        /// therefore found and reported at positions in the outer formula. Returns false when the
        /// call cannot be read, a nested parse fails, or a matrix reference is unusable.
        /// </summary>
        bool ParseCorrelation(Excel.Range rngAddress, string strFormula, int nAbsPos, ref Dictionary<string, List<CorrEntry>> corrEntries)
        {   
            if (corrEntries == null)
                corrEntries = new Dictionary<string, List<CorrEntry>>();

            List<string> vParams = new List<string>();
            List<bool> vFunctions = new List<bool>();
            List<int> vPositions = new List<int>();
            List<int> vSizes = new List<int>();
            string strFunction;
            Correlations.CorrelationType nCorrelationType = Correlations.CorrelationType.RankCorrelation;
            Correlations.ArchimedeanType nArchimedeanType = Correlations.ArchimedeanType.Clayton;
            double fFreedom = 1.0;
			Correlations.Reflex nReflex = Correlations.Reflex.None;

            // ParseFunction keeps the cursor, so this reads whatever call starts where the caller
            // left it.
            if (!ParseFunction(strFormula, nAbsPos, out strFunction, vParams, vFunctions, vPositions, vSizes))
                return false;

            for (int i = 0; i < vParams.Count; i++) //don't iterate in indexes
            {   if (vFunctions[i])
                {   if(!(new Parser()).ParseCorrelation(rngAddress, vParams[i], vPositions[i], ref corrEntries))
                        return false;
                }
            }

            // Names compare case-insensitively; PsiCorrMatrix keeps the rank correlation default
            // set above.
            bool bCopula = String.Compare(strFunction, "PsiCopula", true) == 0;
            bool bCopulaGauss = String.Compare(strFunction, "PsiCopulaGauss", true) == 0;
            bool bCopulaStudent = String.Compare(strFunction, "PsiCopulaStudent", true) == 0;
            if (String.Compare(strFunction, "PSICorrMatrix", true) == 0 || bCopulaStudent || bCopulaGauss || bCopula)
            {
                if(bCopula)
					nCorrelationType = Correlations.CorrelationType.ArchimedeanCopula;
				else if(bCopulaGauss)
					nCorrelationType = Correlations.CorrelationType.GaussianCopula;
				else if(bCopulaStudent)
					nCorrelationType = Correlations.CorrelationType.StudentCopula;

                // The first argument is the matrix range for PsiCorrMatrix, PsiCopulaGauss and
                // PsiCopulaStudent, and the family name for PsiCopula.
                string strMatRange = vParams.Count >= 1 ? vParams[0] : "";

				int nIndex = 0;
                string strInstanceName = "";
                if (!bCopula)
                {
                    if (strMatRange != "" && strMatRange.IndexOf('!') < 0)
                        //take wks name in equition
                        strMatRange = '\'' + rngAddress.Worksheet.Name + '\'' + '!' + strMatRange;
                }

				// PsiCopula arguments are a family name, a freedom value, an optional reflex index
				// and an optional instance name. Numbers that do not parse directly are evaluated
				// by the spreadsheet.
				if(bCopula)
				{	if(!double.TryParse(vParams[1], out fFreedom))
					{	try
						{	fFreedom = double.Parse(Global.Application.Evaluate("=" + vParams[1] + "+0").ToString());
							// +0 to remove leading zeros, eg. .5 -> 0.5 - double.TryParse recognizes .5, 
							// but static relibrary in sip2 - doesn't  
						}
						catch
						{	return false;
						}
					}

                    if (vParams.Count >= 3)
                    {   int nReflexIndex;
						// Read the same way as the freedom value, but as a whole number.
						if(!int.TryParse(vParams[2], out nReflexIndex))
						{	try
							{	nReflexIndex = int.Parse(Global.Application.Evaluate("=" + vParams[2] + "+0").ToString());
							}
							catch
							{	return false;
							}
						}
						nReflex = (Correlations.Reflex)nReflexIndex;
                    }
					
					// Spaces, quotes and tabs are trimmed from both ends, so "Frank" and 'frank'
					// both match; an unknown name leaves Clayton.
					string strName = vParams[0].Trim(new char[]{' ', '"', '\'', '\t'});
					if(String.Compare(strName, "clayton", true) == 0)
					{	nArchimedeanType = Correlations.ArchimedeanType.Clayton;
					}
					else if(String.Compare(strName, "frank", true) == 0)
					{	nArchimedeanType = Correlations.ArchimedeanType.Frank;
					}

					else if(String.Compare(strName, "gumbel", true) == 0)
					{	nArchimedeanType = Correlations.ArchimedeanType.Gumbel;
					}

                    if (vParams.Count >= 4)
                        strInstanceName = vParams[3];

					// For a copula, the cell's own address, qualified with its sheet, is stored as
					// the range text.
					strMatRange = rngAddress.Address[Missing.Value, Missing.Value, Excel.XlReferenceStyle.xlA1];
					if(strMatRange != "" && strMatRange.IndexOf('!') < 0)
						//take wks name in equition
						strMatRange = '\'' + rngAddress.Worksheet.Name + '\'' + '!' + strMatRange;
                }
				else if (bCopulaStudent)
				{	
					// PsiCopulaStudent needs at least three arguments: matrix, index and freedom.
					// With fewer, the index stays 0, which the range check below rejects.
					if(vParams.Count >= 3)
                    {
						if(!int.TryParse(vParams[1], out nIndex))
						{	try
							{	nIndex = int.Parse(Global.Application.Evaluate("=" + vParams[1] + "+0").ToString());
							}
							catch
							{	return false;
							}
						}

						if(!double.TryParse(vParams[2], out fFreedom))
						{	try
							{	fFreedom = double.Parse(Global.Application.Evaluate("=" + vParams[2] + "+0").ToString());
							}
							catch
							{	return false;
							}
						}

                        if (vParams.Count >= 4)
                            strInstanceName = vParams[3];

					}
				}
				else if(vParams.Count >= 2)
                {   
					// PsiCorrMatrix and PsiCopulaGauss take a one-based index from the second
					// argument and an optional instance name from the third.
					if(!int.TryParse(vParams[1], out nIndex))
					{	try
						{	nIndex = int.Parse(Global.Application.Evaluate("=" + vParams[1] + "+0").ToString());
                        }
						catch
						{	return false;
						}
					}

                    if (vParams.Count >= 3)
                        strInstanceName = vParams[2];
                }



				// An empty or missing matrix argument rejects the call.
				if(strMatRange == "")
                    return false;

                bool bMatrex = true;
                Excel.Range rngMat = null;
                if (!bCopula)
                {
                    try
                    {   strMatRange = rngAddress.Application.ConvertFormula(strMatRange, Excel.XlReferenceStyle.xlA1, Excel.XlReferenceStyle.xlA1, true, Type.Missing);
                        // The matrix reference is resolved on the cell's sheet first, and on the
                        // whole application if that throws.
                        try
                        {   rngMat = rngAddress.Worksheet.Range[strMatRange];
                        }
                        catch
                        {   rngMat = Global.Application.Range[strMatRange];
                        }
                        // Only square matrices are accepted, and the index must pick one of their
                        // rows; for a 3 by 3 matrix that means 1 to 3.
                        if (rngMat.Columns.Count != rngMat.Rows.Count)
                            return false;
                        if (nIndex < 1 || nIndex > rngMat.Rows.Count)
                            return false;
                        // The external absolute address of the resolved range is stored, so the
                        // same matrix written in different ways gives the same key.
                        strMatRange = rngMat.Address[true, true, Excel.XlReferenceStyle.xlA1, true, false];
                    }
                    catch (Exception)
                    {
                        // A reference that cannot be resolved still produces an entry, but the
                        // method then returns false.
                        bMatrex = false;
                    }
                }

				// An instance name without a sheet that refers to cells is qualified with the
				// cell's sheet. One with a sheet is rewritten as the quoted sheet name and the A1
				// address of the range it refers to. Failures keep the text as written.
				if (strInstanceName != "")
				{	if(strInstanceName.IndexOf('!') < 0)
					{	try
						{	object obj = Global.Application.Evaluate("=" + strInstanceName);
							if(obj != null && obj is Excel.Range)
								strInstanceName = '\'' + rngAddress.Worksheet.Name + '\'' + '!' + strInstanceName;
						}
						catch
						{}
					}
                    else
                    {
                        try
                        {   Excel.Range r = Global.Application.Range[strInstanceName];
                            strInstanceName = '\'' + r.Worksheet.Name + '\'' + '!' + r.Address[Missing.Value, Missing.Value, Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value];
                        }
                        catch
                        {
                        }
                    }
				}
				
				string strRange;
                // Matrix entries are grouped by instance and matrix address, and copula entries by
                // instance and the fixed word Copula, so all copula calls without an instance
                // share one group.
                if (nCorrelationType != Correlations.CorrelationType.ArchimedeanCopula)
                    strRange = strInstanceName != "" ? strInstanceName + CorNameLocDelimiter + strMatRange : strMatRange;
                else
                    strRange = strInstanceName != "" ? strInstanceName + CorNameLocDelimiter + "Copula" : "Copula";  
                
                List<CorrEntry> list = null;
                if (corrEntries.ContainsKey(strRange))
                    list = corrEntries[strRange];
                else
                    corrEntries[strRange] = list = new List<CorrEntry>();
				
				// The matrix and index positions are the recorded argument starts shifted by one,
				// with the consumed lengths. The whole-call position is nAbsPos with the length of
				// the text being parsed, which at top level is the full formula.
				list.Add(new CorrEntry(
					rngAddress,
					nIndex - 1,
					new EntryPosition(nAbsPos, _strFormula.Length),
					new EntryPosition(vPositions[0] + 1, vSizes[0]),
					new EntryPosition(vPositions[1] + 1, vSizes[1]),
					strInstanceName,
					strMatRange, 
					nCorrelationType,
					nArchimedeanType,
					fFreedom,
					nReflex));

                return bMatrex; // otherwise - error
            }

            return true;
        }

        /// <summary>
        /// Scans a whole formula, which must start with '=', and tries a correlation parse at each
        /// letter or underscore, collecting entries into corrEntries. Each attempt advances the
        /// cursor past what it read, so names, references and calls are consumed in turn. Returns
        /// false only when an attempt consumes nothing, as at a token starting with an underscore,
        /// since the name reader takes only letters and digits.
        /// </summary>
        public bool ParseCorrelation(Excel.Range rngAddress, string strFormula, ref Dictionary<string, List<CorrEntry>> corrEntries)
        {	if(strFormula == "" || (strFormula != "" && strFormula[0] != '='))
				return false;
            _nCurIndex = 0;
            _strFormula = strFormula;
            for(;;)
            {	while(_nCurIndex < strFormula.Length && 
				    (!Char.IsLetter(strFormula[_nCurIndex]) && strFormula[_nCurIndex] != '_'))
                    _nCurIndex++;
                if(_nCurIndex == strFormula.Length)
					break;
				int nLastIndex = _nCurIndex;
                if(!ParseCorrelation(rngAddress, strFormula, 0, ref corrEntries) && nLastIndex == _nCurIndex)
                    return false;
            }
            return true;
        }

        //used only in files with Psi
        public bool ParseCorrelation(Excel.Range rngAddress, ref Dictionary<string, List<CorrEntry>> corrEntries)
        {   
            // Reads the cell's formula and scans it. Any exception while reading or parsing makes
            // the result false, and entries added so far stay in the dictionary.
            try
            {   return ParseCorrelation(rngAddress, rngAddress.Formula.ToString(), ref corrEntries);
            }
            catch
            {   return false;
            }
        }
    }
}
