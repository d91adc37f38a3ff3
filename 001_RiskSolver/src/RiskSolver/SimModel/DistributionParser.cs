/*
 * Turns the text of a spreadsheet cell formula into an editable tree of distribution parameters,
 * and turns that tree back into formula text. Parse finds the chosen distribution call and keeps
 * the text before and after it. ParseInternal then splits the call into DistParam entries, and
 * each entry owns a child DistributionParser that holds a nested control function such as PsiSeed
 * or PsiTruncate. An edit to any entry raises DistributionChanged on the root parser, and Formula
 * rebuilds the text from the current entries. CreateDistribution and SetDistribution convert
 * between the tree and the engine's Distribution object, using a static table of control-parameter
 * names and defaults that InitControlParams loads once.
 */
using System;
using System.Collections.Generic; 
using System.Drawing; 
using System.Windows.Forms; 
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;

namespace RiskSolver.SimModel
{
    /// <summary>
    /// Summary description for DistributionParser.
    /// </summary>
    internal class DistributionParser : IDisposable
    {
        /// <summary>
        /// Static table of control parameter names, shared by all parsers and filled lazily by
        /// InitControlParams. Indices below the engine's count come from the engine; indices 10 and
        /// 11 hold the lock and name entries.
        /// </summary>
        static string[] _arrControlParamsNames = null;
        /// <summary>
        /// Engine default for each control parameter, indexed like the names table. Nothing writes
        /// the two extra slots, so they keep the array's initial 0.
        /// </summary>
        static double[] _arrControlParamsDefValues = null;

        /// <summary>
        /// Formula text before the selected distribution call, such as "=1+". Formula puts it back
        /// in front of the rebuilt call.
        /// </summary>
        private string _strLeftForm = "";
        /// <summary>
        /// Text after the call's closing parenthesis, such as "*2". Formula appends it unchanged.
        /// </summary>
        private string _strRightForm = "";
        /// <summary>
        /// Function name as written in the formula. While it is empty, Formula, CreateDistribution
        /// and AltForm return empty or default results.
        /// </summary>
        private string _strFunction = "";
        /// <summary>
        /// Entries in argument order: the distribution's own arguments first, then control
        /// functions. GetDistParams relies on this order when it stops at the first control entry.
        /// </summary>
        private DistParamCollection _Params;
        /// <summary>
        /// While true, OnDistributionChanged raises nothing. SetDistribution and the Slurp path of
        /// CreateDistribution set it around bulk edits.
        /// </summary>
        private bool _bStopEvents;
        /// <summary>
        /// Read on the root parser. While true, the DistParam.Value setter and the DistType setter
        /// ignore assignments.
        /// </summary>
        private bool _bLockParamValues;
        /// <summary>
        /// Null for the root parser. A child parser created for a nested argument points to its
        /// parent, so DistParam.MainFormulaParser can walk up to the root.
        /// </summary>
        private DistributionParser _parentParser;
        /// <summary>
        /// Sheet that FormRange uses to qualify addresses that have no sheet part.
        /// </summary>
        private Excel.Worksheet _wksAct = null;
        /// <summary>
        /// Parameter names of the main function, kept in step with _arrDistParamSymbols.
        /// FindParamSymbol returns the symbol stored at the same index as the matching name.
        /// </summary>
        private List<string> _arrDistParamNames = new List<string>();
        private List<string> _arrDistParamSymbols = new List<string>();
        /// <summary>
        /// When true, CreateDistribution leaves an activation error in _strException for LastError
        /// and shows no dialog.
        /// </summary>
        private bool _bInternalExceptions;

        /// <summary>
        /// Text of the last error. Reading LastError returns it and clears it.
        /// </summary>
        private string _strException;

        /// <summary>
        /// Characters that ValueToString strips from both ends, so a quoted argument reads without
        /// its surrounding double quotes.
        /// </summary>
        static char[] arrTrimedChars = new char[] { '"' };

        //------------------------------
        internal class DistParam
        {
            /// <summary>
            /// Parser whose collection holds this entry. Edits reach the root parser by walking up
            /// from here.
            /// </summary>
            DistributionParser _parentParser;
            string _strName = "";
            /// <summary>
            /// Raw argument text as parsed or last assigned. Value may show base-case and bound
            /// entries differently.
            /// </summary>
            string _strValue = "";
            /// <summary>
            /// Engine default as text. Value, IsControlParamDefined and ValueToDouble compare
            /// against it. For an entry made by AddProperty it holds the whole default function
            /// call.
            /// </summary>
            string _strDefaultValue = "";
            /// <summary>
            /// True when the argument is a nested function call held in _parser. For such entries,
            /// Formula and IsDefined read the child's entries instead of _strValue.
            /// </summary>
            bool _bFunction;
            /// <summary>
            /// Child parser. For a plain value it holds no entries, so Params returns an empty
            /// collection and name lookups through it find nothing.
            /// </summary>
            DistributionParser _parser;
            /// <summary>
            /// Set when the child function is PsiLock. Changing it through Locked raises
            /// DistributionChanged.
            /// </summary>
            bool _bLocked;

            /// <summary>
            /// Allowed range from the engine. It is infinite when unbounded, and 0 to 3 for the
            /// type slot of PsiTruncate and PsiCensor.
            /// </summary>
            double _fLower = Double.NegativeInfinity;
            double _fUpper = Double.PositiveInfinity;
            /// <summary>
            /// Marks an argument that may hold a multi-cell range or array. Parse sets it for
            /// certain functions, by argument position.
            /// </summary>
            private bool _bMultirange;
            /// <summary>
            /// Object for callers to attach. Nothing in this file reads it.
            /// </summary>
            private object _Tag;

            /// <summary>
            /// Stores the given values as they are. It does no checking and raises no event, so
            /// building entries during parsing is silent.
            /// </summary>
            public DistParam(DistributionParser parentParser, string strName, string strValue, string strDefaultValue, bool bFunction, DistributionParser parser, bool bLocked,
                             double fLower, double fUpper)
            {
                _strDefaultValue = strDefaultValue;
                _parentParser = parentParser;
                _strName = strName;
                _strValue = strValue;
                _bFunction = bFunction;
                _parser = parser;
                _bLocked = bLocked;
                _fLower = fLower;
                _fUpper = fUpper;
            }
            /// <summary>
            /// A different name is stored with null turned into empty text, and the change is
            /// reported to the root. Assigning the current name does nothing.
            /// </summary>
            public string Name
            {
                get { return _strName; }
                set
                {
                    if (_strName == value)
                        return;
                    _strName = (value == null) ? "" : value;
                    MainFormulaParser.OnDistributionChanged();
                }
            }
            /// <summary>
            /// Looked up in the root parser's name and symbol lists. An entry whose name matches no
            /// main parameter, such as a nested control value, gets empty text.
            /// </summary>
            public string Symbol
            {
                get { return MainFormulaParser.FindParamSymbol(_strName); }
            }
            /// <summary>
            /// Display form of the value. It differs from the raw text only for base-case, cutoff
            /// and censor entries that still equal their defaults.
            /// </summary>
            public string Value
            {
                get
                {
                    // A base-case value equal to its default reads as empty text.
                    if (_strName == PropertyFunc.PSI_BASECASE_PARAM)
                        if (_strValue == _strDefaultValue)
                            return "";
                    // A cutoff or censor bound equal to its default reads as PropertyFunc.Default
                    // instead of the engine's limit text.
                    if (_strName == PropertyFunc.PSI_LCUT_PARAM || _strName == PropertyFunc.PSI_UCUT_PARAM || _strName == PropertyFunc.PSI_LCENS_PARAM || _strName == PropertyFunc.PSI_UCENS_PARAM)
                        if (_strValue == _strDefaultValue)
                            return PropertyFunc.Default;
                    return _strValue;
                }
                set
                {
                    // Compared with the display form, so assigning PropertyFunc.Default to an
                    // unset bound changes nothing and fires no event.
                    if (Value == value)
                        return;
                    // Every assignment is dropped while the root parser has LockParamValues set.
                    // The Slurp path of CreateDistribution clears that flag briefly so it can
                    // substitute a column address.
                    if (MainFormulaParser.LockParamValues)
                        return;
                    // Assigning PropertyFunc.Default, in any letter case, to a cutoff or censor
                    // bound restores the stored default text. For any other entry the word is
                    // stored literally, and null becomes empty text.
                    if (String.Compare(value, PropertyFunc.Default, true) == 0)
                        if (_strName == PropertyFunc.PSI_LCUT_PARAM || _strName == PropertyFunc.PSI_UCUT_PARAM || _strName == PropertyFunc.PSI_LCENS_PARAM || _strName == PropertyFunc.PSI_UCENS_PARAM)
                            _strValue = _strDefaultValue;
                        else
                            _strValue = (value != null) ? value : "";
                    else
                        _strValue = (value != null) ? value : "";
                    // Raised on the root so that one handler sees edits at any nesting depth. The
                    // root's StopEvents flag suppresses it.
                    MainFormulaParser.OnDistributionChanged();
                }
            }


            /// <summary>
            /// Raw text without the display substitutions of Value. Formula builds from it, so
            /// defaults are written out literally.
            /// </summary>
            public string Value2
            {
                get
                {
                    return _strValue;
                }
            }

            public string DefaultValue
            {
                get
                {
                    return _strDefaultValue;
                }
            }
            public bool IsFunction
            {
                get { return _bFunction; }
            }
            /// <summary>
            /// True only for a plain entry whose raw text parses as a number under the current
            /// culture. Formulas and cell references that evaluate to numbers still give false.
            /// </summary>
            public bool IsDouble
            {
                get
                {
                    double f;
                    return (!_bFunction && Double.TryParse(_strValue, out f));
                }
            }
            /// <summary>
            /// True only for braced text of three or more characters, such as "{1}". The text "{}"
            /// and range addresses are not arrays.
            /// </summary>
            public bool IsArray
            {
                get
                {
                    if (_strValue.Length <= 2)
                        return false;
                    return _strValue[0] == '{' && _strValue[_strValue.Length-1] == '}';
                }
            }
            /// <summary>
            /// True only for a function entry whose child function is one of the eight control
            /// functions. Plain values and nested distribution calls count as normal parameters for
            /// NormalParamCount, GetDistParams and CreateDistribution.
            /// </summary>
            public bool IsControlParam
            {
                get
                {
                    if (!_bFunction)
                        return false;
                    return (String.Compare(_parser.Function, "PsiLock", true) == 0 ||
                            String.Compare(_parser.Function, "PsiSeed", true) == 0 ||
                            String.Compare(_parser.Function, "PsiShift", true) == 0 ||
                            String.Compare(_parser.Function, "PsiTruncate", true) == 0 ||
                            String.Compare(_parser.Function, "PsiTruncateP", true) == 0 ||
                            String.Compare(_parser.Function, "PsiCensor", true) == 0 ||
                             String.Compare(_parser.Function, "PsiBaseCase", true) == 0 ||
                             String.Compare(_parser.Function, "PsiName", true) == 0);
                }
            }

            /// <summary>
            /// Empty text, or text equal to the default, counts as unset. CreateDistribution then
            /// uses engine infinities or global settings instead of this entry.
            /// </summary>
            public bool IsControlParamDefined
            {
                get
                {
                    if (_strValue == "")
                        return false;
                    return _strValue != _strDefaultValue;
                }
            }

            /// <summary>
            /// Assigning the current state does nothing; any other assignment is reported to the
            /// root.
            /// </summary>
            public bool Locked
            {
                set
                {
                    if (_bLocked == value)
                        return;
                    _bLocked = value;
                    MainFormulaParser.OnDistributionChanged();
                }
                get { return _bLocked; }
            }

            public object Tag
            {
              get => _Tag;
              set => _Tag = value;
            }

            public DistributionParser ParentParser
            {
                get { return _parentParser; }
            }

            /// <summary>
            /// Follows _parentParser links up to the topmost parser. Because the walk starts at the
            /// owning parser, an entry of the root parser gets the root itself.
            /// </summary>
            public DistributionParser MainFormulaParser
            {
                get
                {
                    DistributionParser parser = null;
                    for (DistributionParser p = _parentParser; p != null; p = p._parentParser)
                        parser = p;
                    return parser;
                }
            }
            public DistributionParser Parser
            {
                get { return _parser; }
            }
            /// <summary>
            /// Entries of the child parser. For a control entry these are its inner arguments, such
            /// as the lower and upper cutoff of PsiTruncate.
            /// </summary>
            public DistParamCollection Params
            {
                get { return _parser._Params; }
            }

            static double GetDoubleVal(string s)
            {
                if (String.Compare(s, Double.NaN.ToString(), true) == 0)
                    return Double.NaN;
                if (s == Double.NegativeInfinity.ToString())
                    return Double.NegativeInfinity;
                if (s == Double.PositiveInfinity.ToString())
                    return Double.PositiveInfinity;

                double d;
                if (ToDouble(s, out d))
                    return d;
                 if (!ToDouble(Global.EvaluateFormula(s), out d))
                    return Double.NaN;

                return d;
            }

            /// <summary>
            /// An empty value falls back to the default text, and to 0 when that is empty too. So
            /// an untouched entry yields its engine default rather than NaN.
            /// </summary>
            public double ValueToDouble()
            {
                if (_strValue == "")
                    return (_strDefaultValue != "") ? GetDoubleVal(_strDefaultValue) : 0.0;

                return GetDoubleVal(_strValue);
            }
            /// <summary>
            /// Raw text with surrounding double quotes removed. IsDefined uses it for lock and
            /// name, and CreateDistribution uses it to see whether a base case is blank.
            /// </summary>
            public string ValueToString()
            {
                return _strValue.Trim(arrTrimedChars);
            }
            /// <summary>
            /// Unlike ==, treats two NaNs as equal, so a NaN base case counts as matching a NaN
            /// default.
            /// </summary>
            static bool Equals(double f1, double f2)
            {
                if (Double.IsNaN(f1) && Double.IsNaN(f2))
                    return true;
                return f1 == f2;
            }
            /// <summary>
            /// Returns every number this entry stands for. A braced literal gives its items, a
            /// range gives its cells, and anything else gives one value from ValueToDouble.
            /// </summary>
            public double[] ValueToArray()
            {
                if (IsArray == false)
                {
                    // Text that is not an array literal is treated as a range address. The root's
                    // FormRange adds the active worksheet to a bare address, so "A1:A3" reads that
                    // sheet's cells.
                    Object oRange = Global.Application[MainFormulaParser.FormRange(Value), System.Type.Missing];
                    Excel.Range range = oRange as Excel.Range;
                    if (range != null)
                    {
                        // Cells are read by linear index within the range. Empty or non-numeric
                        // cells become 0, so cells holding 4, nothing and "x" give {4, 0, 0}.
                        double[] fRet = new double[range.Cells.Count];
                        for (int i = 0; i < fRet.Length; i++)
                        {
                            object o = ((Excel.Range)range.Cells[i + 1, System.Type.Missing] as Excel.Range).Value;
                            if (o != null)
                            {
                                string s = o.ToString();
                                if (!Double.TryParse(s, out fRet[i] ) )
                                    fRet[i] = 0;
                            }
                            else
                                fRet[i] = 0;
                        }
                        return fRet;
                    }
                    else
                        return new double[] { ValueToDouble() };
                }

                // Parser.ParseArray splits the literal into item texts. Each item is evaluated and
                // then read with double.Parse, which throws FormatException when the result is not
                // numeric.
                Parser parser = new Parser();
                List<string> value = new List<string>();
                List<bool> isNumber = new List<bool>();
                parser.ParseArray(_strValue, value, isNumber);

                double[] fRets = new double[value.Count];
                for (int i = 0; i < value.Count; ++i)
                {
                    string s = Global.EvaluateFormula(value[i]);
                    fRets[i] = double.Parse(Global.EvaluateFormula(s));
                }

                return fRets;
            }

            /// <summary>
            /// Decides whether the parser's Formula writes this entry. Plain values always count. A
            /// control function counts only once its inner values move away from engine defaults,
            /// so an added PsiSeed still at the default seed is left out of the rebuilt text.
            /// </summary>
            public bool IsDefined
            {
                get
                {
                    if (!_bFunction)
                        return true;
                    // PsiLock and PsiName count once their single argument is non-empty after
                    // quotes are trimmed.
                    if (String.Compare(_parser.Function, "PsiLock", true) == 0)
                        return Params[0].ValueToString() != "";
                    if (String.Compare(_parser.Function, "PsiName", true) == 0)
                        return Params[0].ValueToString() != "";
                    // Seed and shift are compared with the defaults in control slots 3 and 0.
                    if (String.Compare(_parser.Function, "PsiSeed", true) == 0)
                        return (Params[0].ValueToDouble() != GetControlParamDefValue(3));
                    if (String.Compare(_parser.Function, "PsiShift", true) == 0)
                        return (Params[0].ValueToDouble() != GetControlParamDefValue(0));
                    if (String.Compare(_parser.Function, "PsiTruncate", true) == 0)
                    {
                        // A lower cutoff counts only when it is above the slot-1 default, and an
                        // upper cutoff only when it is below the slot-2 default. Empty entries are
                        // skipped.
                        if (Params[0].Value != "" && Params[0].ValueToDouble() > GetControlParamDefValue(1))
                            return true;
                        if (Params[1].Value != "" && Params[1].ValueToDouble() < GetControlParamDefValue(2))
                            return true;
                        if (Params.Count > 2 && Params[2].Value != "" && Params[1].ValueToDouble() != 0)
                            return true;
                        return false;
                    }
                    if (String.Compare(_parser.Function, "PsiTruncateP", true) == 0)
                    {
                        return (Params[0].Value != "" && Params[0].ValueToDouble() > GetControlParamDefValue(1)) ||
                               (Params[1].Value != "" && Params[1].ValueToDouble() < GetControlParamDefValue(2));
                    }
                    if (String.Compare(_parser.Function, "PsiCensor", true) == 0)
                    {
                        // Same test as for truncation, against the censor defaults in slots 4 and
                        // 5.
                        if (Params[0].Value != "" && Params[0].ValueToDouble() > GetControlParamDefValue(4))
                            return true;
                        if (Params[1].Value != "" && Params[1].ValueToDouble() < GetControlParamDefValue(5))
                            return true;
                        if (Params.Count > 2 && Params[2].Value != "" && Params[1].ValueToDouble() != 0)
                            return true;
                        return false;
                    }
                    // PsiBaseCase counts when its value differs from the slot-6 default, with NaN
                    // matching NaN. Any other nested function always counts.
                    return (String.Compare(_parser.Function, "PsiBaseCase", true) != 0 || !Equals(Params[0].ValueToDouble(), GetControlParamDefValue(6)));
                }
            }

            /// <summary>
            /// Text of one argument: raw text for a plain value, otherwise the child function
            /// rebuilt from its entries' raw values. PsiName writes its single argument unquoted,
            /// and gives empty text when it does not have exactly one argument.
            /// </summary>
            public string Formula
            {
                get
                {
                    if (!_bFunction)
                        return _strValue;
                    String strFormula = _parser.Function;
                    if (String.Compare(strFormula, "PsiName", true) == 0)
                    {
                        if (Params.Count == 1)
                            return strFormula += "(" + Params[0].Value2 + ")";
                        return "";
                    }

                    strFormula += "(";
                    for (int i = 0; i < Params.Count; ++i)
                    {
                        if (i == 0)
                            strFormula += Params[i].Value2;
                        else
                        {
                            // Arguments after the first are joined with ", ". For PsiTruncate and
                            // PsiCensor, a third argument of "0" is written as a bare comma, so
                            // lower 1, upper 5 and type 0 give "PsiTruncate(1, 5,)".
                            if (i == 2 && Params[i].Value2 == "0")
                            {
                                if (String.Compare(_parser.Function, "psitruncate", true) == 0)
                                {
                                    strFormula += ",";
                                    continue;
                                }
                                if (String.Compare(_parser.Function, "psicensor", true) == 0)
                                {
                                    strFormula += ",";
                                    continue;
                                }
                            }
                            strFormula += ", " + Params[i].Value2;
                        }
                    }
                    strFormula += ")";
                    return strFormula;
                }
            }
            /// <summary>
            /// Engine bounds taken when the entry was built. Nothing here clamps Value to them.
            /// </summary>
            public double Lower
            {
                get { return _fLower; }
            }
            public double Upper
            {
                get { return _fUpper; }
            }

            /// <summary>
            /// Set only by Parse. Nothing in this file reads it.
            /// </summary>
            public bool Multirange
            {
              get => _bMultirange;
              set => _bMultirange = value;
            }
        }
        //------------------------------
        internal class DistParamCollection : List<DistParam>
        {
            /// <summary>
            /// Parser that owns this collection. AddProperty passes it to new entries so their
            /// edits reach the root.
            /// </summary>
            DistributionParser _parentParser;

            public DistParamCollection(DistributionParser parentParser)
            {
                _parentParser = parentParser;
            }
            /// <summary>
            /// Finds a plain entry by name, ignoring case, from the last entry backward, and looks
            /// inside each entry's child collection as well. This is how PSI_LCUT_PARAM reaches the
            /// lower bound inside a PsiTruncate entry. Function entries themselves never match, and
            /// null means no match.
            /// </summary>
            public DistParam this[string Index]
            {
                get
                {
                    for (int i = Count - 1; i >= 0; --i)
                    {
                        DistParam param = this[i];
                        if ( !param.IsFunction)
                        {
                            if ( String.Compare(Index, param.Name, true) == 0)
                                return param;
                        }
                        // A plain entry's child collection is empty, so this recursion only
                        // descends into function entries.
                        if ((param = param.Params[Index]) != null)
                            return param;
                    }
                    return null;
                }
            }
            /// <summary>
            /// Checks top-level entries only, function entries included. AddProperty uses it so
            /// that a control function already present in the formula is not added twice.
            /// </summary>
            private DistParam FindParam(string strName)
            {
                for (int i = Count - 1; i >= 0; --i)
                {
                    DistParam param = this[i];
                    if (String.Compare(strName, param.Name, true) == 0)
                        return param;
                }
                return null;
            }
            /// <summary>
            /// Adds a control function entry with default arguments when none of that name exists.
            /// For example, "PsiShift" with argument d becomes the text "PsiShift(d)", which is
            /// parsed into a child parser. The entry's own value is empty and its default holds
            /// that text.
            /// </summary>
            public void AddProperty(string strParamName, string strParamFunction, string[] arrFcnParams)
            {
                if (FindParam(strParamName) != null)
                    return;
                string strFormula = strParamFunction + "(";
                for (int i = 0; i < arrFcnParams.Length; ++i)
                {
                    if (i == 0)
                        strFormula += arrFcnParams[i];
                    else
                        strFormula += ", " + arrFcnParams[i];
                }
                strFormula += ")";
                DistributionParser parser = new DistributionParser(_parentParser);
                // Parsing the built call fills the inner entries with names, default texts and
                // bounds from the control branches of ParseInternal.
                parser.ParseInternal(strFormula, 0);
                DistParam param = new DistParam(_parentParser, strParamName, "", strFormula,
                                                true, parser,false,
                                                 Double.NegativeInfinity, Double.PositiveInfinity);
                Add(param);
            }

            /// <summary>
            /// Counts entries that are not control functions. CreateDistribution uses it to check
            /// that a Slurp call has its data argument.
            /// </summary>
            public int NormalParamCount
            {
                get
                {
                    int count = 0;
                    for (int i = Count - 1; i >= 0; --i)
                        if (!this[i].IsControlParam)
                            ++count;
                    return count;
                }
            }
        }
        //------------------------------
        internal delegate void DistParserEventHandler(Object sender, EventArgs e);

        /// <summary>
        /// Edits from any DistParam are raised on the root parser, so handlers belong on the root.
        /// </summary>
        internal event DistParserEventHandler DistributionChanged;

        /// <summary>
        /// Child parser for one nested argument. The static control tables are loaded first because
        /// parsing and defaults read them.
        /// </summary>
        private DistributionParser(DistributionParser parentParser)
        {
            InitControlParams();

            _parentParser = parentParser;
            _Params = new DistParamCollection(this);
        }
        public DistributionParser()
        {
            InitControlParams();

            _Params = new DistParamCollection(this);
        }
        /// <summary>
        /// Builds a default formula for distType through the DistType setter, which parses "="
        /// followed by a default call for that type.
        /// </summary>
        public DistributionParser(RiskSolver.RSE.Distribution_Type distType)
        {
            InitControlParams();

            _Params = new DistParamCollection(this);
            DistType = distType;
        }

        public Excel.Worksheet ActiveWorksheet
        {
            get { return _wksAct; }
            set { _wksAct = value; }
        }

        /// <summary>
        /// Also read by the Slurp path of CreateDistribution, which saves it, sets it, and restores
        /// it.
        /// </summary>
        public bool StopEvents
        {
            get { return _bStopEvents; }
            set { _bStopEvents = value; }
        }
        /// <summary>
        /// Edits made by this file's own defaulting code, such as the RSB block in Parse and the
        /// copy in SetDistribution, are blocked as well while it is set.
        /// </summary>
        public bool LockParamValues
        {
            get { return _bLockParamValues; }
            set { _bLockParamValues = value; }
        }
        public bool InternalExceptions
        {
            get { return _bInternalExceptions; }
            set { _bInternalExceptions = true; }
        }
        /// <summary>
        /// Returns the last error once. A second read gives empty text until another error occurs.
        /// </summary>
        public string LastError
        {
            get 
            {
                string s = _strException;
                _strException = "";
                return s;
            }
        }
        /// <summary>
        /// Loads the control tables once, from a Normal distribution created only to read them. It
        /// then copies names into PropertyFunc at fixed indices: 0 shift, 1 and 2 lower and upper
        /// cutoff, 3 seed, 4 and 5 lower and upper censor, 6 base case. Later calls return at once
        /// until ClearCachedStatics resets the tables.
        /// </summary>
        static void InitControlParams()
        {
            if (_arrControlParamsNames != null)
                return;
            RiskSolver.RSE.Distribution ctlParams = new RiskSolver.RSE.Distribution();
            RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty();
            ctlParams.DistType = RiskSolver.RSE.Distribution_Type.Normal;
            distProp.DistType = RiskSolver.RSE.Distribution_Type.Normal;

            // Two slots beyond the engine's count give room for the lock and name entries, which
            // are written at indices 10 and 11.
            _arrControlParamsNames = new string[ctlParams.NumControlParams + 2];
            _arrControlParamsDefValues = new double[ctlParams.NumControlParams + 2];
            for (int i = ctlParams.NumControlParams - 1; i >= 0; --i)
            {
                _arrControlParamsNames[i] = distProp.ControlParamNames[i];
                double d = ctlParams.ControlParams[i];
                _arrControlParamsDefValues[i] = d;
            }
            _arrControlParamsNames[10] = PropertyFunc.PSI_LOCK_PARAM;
            _arrControlParamsNames[11] = PropertyFunc.PSI_NAME_PARAM;
            // Both engine objects served only to read the tables and are released here.
            ctlParams.Dispose();
            distProp.Dispose();

            PropertyFunc.PSI_SEED_PARAM  = _arrControlParamsNames[3];
            PropertyFunc.PSI_SHIFT_PARAM = _arrControlParamsNames[0];
            PropertyFunc.PSI_LCUT_PARAM  = _arrControlParamsNames[1];
            PropertyFunc.PSI_UCUT_PARAM  = _arrControlParamsNames[2];
            PropertyFunc.PSI_LCENS_PARAM = _arrControlParamsNames[4];
            PropertyFunc.PSI_UCENS_PARAM = _arrControlParamsNames[5];
            PropertyFunc.PSI_BASECASE_PARAM = _arrControlParamsNames[6];
        }
        /// <summary>
        /// Loads the tables on first use, so static callers need no setup.
        /// </summary>
        static string GetControlParamName(int nParam)
        {
            InitControlParams();
            return _arrControlParamsNames[nParam];
        }
        static double GetControlParamDefValue(int nParam)
        {
            InitControlParams();
            return _arrControlParamsDefValues[nParam];
        }
        /// <summary>
        /// Writes a type code as an integer, with 0 as empty text. So 2.0 becomes "2" and 0 becomes
        /// "", and a default type slot leaves a blank argument.
        /// </summary>
        static string ToStringDefaultEnum(double f)
        {
            return f == 0 ? "" : ((int)f).ToString();
        }
        /// <summary>
        /// Splits one function call into entries of this parser and returns false only when the
        /// call cannot be split or names an unknown function. Nested function arguments get their
        /// own child parsers through recursive calls. Correlation, certify and copula arguments are
        /// kept as raw text in _fixedParams instead of entries.
        /// </summary>
        private bool ParseInternal(string strFormula, int nDistPosStart)
        {
            // Kept raw arguments are collected afresh on every parse.
            _fixedParams.Clear();
            // When the call starts later in the text, everything before it, such as "=1+", goes to
            // _strLeftForm, and parsing continues from the function name.
            if (nDistPosStart != 0)
            {
                _strLeftForm = strFormula.Substring(0, nDistPosStart);
                strFormula = strFormula.Substring(nDistPosStart);
            }
            else
                _strLeftForm = "";

            Parser parser = new Parser();
            List<string> arrDistParams = new List<string>();
            List<bool> arrParamIsFunc = new List<bool>();
            List<int> iStart = new List<int>();
            List<int> iEnd = new List<int>();
            // Parser.ParseFunction gives the function name, the text of each argument, whether
            // each argument is itself a function call, and per-argument start and end values.
            bool bRet = parser.ParseFunction(strFormula, 0, out _strFunction, arrDistParams, arrParamIsFunc, iStart, iEnd);
            if (!bRet)
                return false;

            int nMaxParams = -1;
            int iPos;
            List<DistributionParser> arrDistParams1;
            List<string> arrParamNames;
            List<string> arrDist;
            List<double> arrLower;
            List<double> arrUpper;
            // For a recognized main distribution name other than the sample-based PsiSip, PsiSlurp
            // and PsiResample, nMaxParams becomes the engine's parameter count.
            using (RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty())
            {
                distProp.FcnName = _strFunction;
                if (distProp.DistType != RiskSolver.RSE.Distribution_Type.None &&
                    String.Compare(distProp.FcnName, _strFunction, true) == 0 &&
                    String.Compare(_strFunction, "PsiSip", true) != 0 &&
                    String.Compare(_strFunction, "PsiSlurp", true) != 0 &&
                    String.Compare(_strFunction, "PsiResample", true) != 0)
                {
                    nMaxParams = distProp.NumParams;
                }
            }
            // The first nMaxParams arguments are forced to plain values, so a regular parameter
            // written as a function call is not parsed as a nested control function.
            for (int i = 0; i < nMaxParams; ++i)
                if (arrParamIsFunc.Count > i)
                    arrParamIsFunc[i] = false;

            // Finds the closing parenthesis after the last argument. Text after it, such as "*2"
            // in "PsiX(1,2)*2", becomes _strRightForm.
            if (arrDistParams.Count == 0)
                iPos = strFormula.IndexOf(')') + 1;
            else
                iPos = strFormula.IndexOf(')', iStart[arrDistParams.Count - 1] + iEnd[arrDistParams.Count - 1]) + 1;

            if (iPos < strFormula.Length)
                _strRightForm = strFormula.Substring(iPos);
            else
                _strRightForm = "";

            arrDistParams1 = new List<DistributionParser>();
            arrParamNames = new List<string>();
            arrDist = new List<string>();
            arrLower = new List<double>();
            arrUpper = new List<double>();
            // Builds one child parser per argument. A function argument that fails to parse is
            // downgraded to a plain value with an empty child, and the whole parse result becomes
            // false.
            for (int i = 0; i < arrParamIsFunc.Count; ++i)
            {
                DistributionParser distParser = new DistributionParser(this);
                if (arrParamIsFunc[i])
                {
                    bool bRet1 = distParser.ParseInternal(arrDistParams[i], 0);
                    if (bRet1 == false)
                    {
                        arrParamIsFunc[i] = false;
                        distParser = new DistributionParser(this);
                    }
                    bRet &= bRet1;
                    // Correlation functions are moved out only while every nested parse so far has
                    // succeeded; certify and copula functions are moved out in every case. A moved
                    // argument leaves all four parallel lists, and i steps back so the next
                    // argument, now at the same index, is not skipped.
                    if ((bRet && 
                        (String.Compare(distParser.Function, "PsiCorrMatrix", true) == 0 ||
                         String.Compare(distParser.Function, "PsiCorrDepen", true) == 0 ||
                         String.Compare(distParser.Function, "PsiCorrIndep", true) == 0)) ||
                        (String.Compare(distParser.Function, "PsiCertify", true) == 0 ||
                         String.Compare(distParser.Function, "PsiCopula", true) == 0 ||
                         String.Compare(distParser.Function, "PsiCopulaGauss", true) == 0 ||
                         String.Compare(distParser.Function, "PsiCopulaStudent", true) == 0 )
                        )
                    {
                        _fixedParams.Add(arrDistParams[i]);
                        arrDistParams.RemoveAt(i);
                        arrParamIsFunc.RemoveAt(i);
                        iStart.RemoveAt(i);
                        iEnd.RemoveAt(i);
                        --i;
                        distParser.Dispose();
                        continue;
                    }
                }
                arrDistParams1.Add(distParser);
            }

            // When the parsed function is itself one of these kept kinds, parsing ends with no
            // entries.
            if (String.Compare(_strFunction, "PsiCorrDepen", true) == 0 ||
                String.Compare(_strFunction, "PsiCorrIndep", true) == 0 ||
                String.Compare(_strFunction, "PsiCorrMatrix", true) == 0 ||
                String.Compare(_strFunction, "PsiCertify", true) == 0 ||
                String.Compare(_strFunction, "PsiCopula", true) == 0 ||
                String.Compare(_strFunction, "PsiCopulaGauss", true) == 0 ||
                String.Compare(_strFunction, "PsiCopulaStudent", true) == 0 )
                    return true;

            // Each control branch takes its entry names from the control table, pads missing
            // arguments with default text so the entry count is fixed, and records the default
            // text and bounds for each slot.
            if (String.Compare(_strFunction, "PsiLock", true) == 0)
            {
                arrParamNames.Add(GetControlParamName(10));
                if( arrDistParams.Count < 1)
                {
                    arrDistParams.Add("");
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add("");
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
            }
            else if (String.Compare(_strFunction, "PsiName", true) == 0)
            {
                arrParamNames.Add(GetControlParamName(11));
                if( arrDistParams.Count < 1)
                {
                    arrDistParams.Add("");
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add("");
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
            }
            else if (String.Compare(_strFunction, "PsiSeed", true) == 0)
            {
                arrParamNames.Add(GetControlParamName(3).ToString());
                if (arrDistParams.Count < 1)
                {
                    arrDistParams.Add(GetControlParamDefValue(3).ToString());
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                for (int i = 0; i < arrDistParams.Count; ++i)
                    {
                        arrDist.Add(GetControlParamDefValue(3).ToString());
                        arrLower.Add(Double.NegativeInfinity);
                        arrUpper.Add(Double.PositiveInfinity);
                    }
            }
            else if (String.Compare(_strFunction, "PsiShift", true) == 0)
            {
                arrParamNames.Add(GetControlParamName(0).ToString());
                if (arrDistParams.Count < 1)
                {
                    arrDistParams.Add(GetControlParamDefValue(0).ToString());
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add(GetControlParamDefValue(0).ToString());
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
            }
            else if (String.Compare(_strFunction, "PsiTruncate", true) == 0)
            {
                // Truncation has lower cutoff, upper cutoff and cutoff type. The type slot allows
                // 0 to 3 and defaults to blank text when its engine default is 0.
                arrParamNames.Add(GetControlParamName(1));
                arrParamNames.Add(GetControlParamName(2));
                arrParamNames.Add(GetControlParamName(8));     // Cutoff Type
                if (arrDistParams.Count < 1)
                {
                    arrDistParams.Add(GetControlParamDefValue(1).ToString());
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add(GetControlParamDefValue(1).ToString());
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
                if (arrDistParams.Count < 2)
                {
                    arrDistParams.Add(GetControlParamDefValue(2).ToString());
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add(GetControlParamDefValue(2).ToString());
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
                if (arrDistParams.Count < 3)
                {
                    arrDistParams.Add(ToStringDefaultEnum(GetControlParamDefValue(8)));
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add(ToStringDefaultEnum(GetControlParamDefValue(8)));
                arrLower.Add(0);
                arrUpper.Add(3);
            }
            else if (String.Compare(_strFunction, "PsiTruncateP", true) == 0)
            {
                    arrParamNames.Add(GetControlParamName(1));
                    arrParamNames.Add(GetControlParamName(2));
                    if( arrDistParams.Count < 1)
                    {
                        arrDistParams.Add(GetControlParamDefValue(1).ToString());
                        arrParamIsFunc.Add(false);
                        arrDistParams1.Add(new DistributionParser());
                    }
                    arrDist.Add(GetControlParamDefValue(1).ToString());
                    arrLower.Add(Double.NegativeInfinity);
                    arrUpper.Add(Double.PositiveInfinity);
                    if( arrDistParams.Count < 2)
                    {
                        arrDistParams.Add(GetControlParamDefValue(2).ToString());
                        arrParamIsFunc.Add(false);
                        arrDistParams1.Add(new DistributionParser());
                    }
                    arrDist.Add(GetControlParamDefValue(2).ToString());
                    arrLower.Add(Double.NegativeInfinity);
                    arrUpper.Add(Double.PositiveInfinity);
            }
            else if (String.Compare(_strFunction, "PsiBaseCase", true) == 0)
            {
                arrParamNames.Add(GetControlParamName(6));
                if (arrDistParams.Count < 1)
                {
                    arrDistParams.Add(GetControlParamDefValue(6).ToString());
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add(GetControlParamDefValue(6).ToString());
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
            }
            else if (String.Compare(_strFunction, "PsiCensor", true) == 0)
            {
                // Censoring mirrors truncation with control slots 4, 5 and 9.
                arrParamNames.Add(GetControlParamName(4));
                arrParamNames.Add(GetControlParamName(5));
                arrParamNames.Add(GetControlParamName(9));    // Censor Type
                if (arrDistParams.Count < 1)
                {
                    arrDistParams.Add(GetControlParamDefValue(4).ToString());
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add(GetControlParamDefValue(4).ToString());
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
                if (arrDistParams.Count < 2)
                {
                    arrDistParams.Add(GetControlParamDefValue(5).ToString());
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add(GetControlParamDefValue(5).ToString());
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
                if (arrDistParams.Count < 3)
                {
                    arrDistParams.Add(ToStringDefaultEnum(GetControlParamDefValue(9)));
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser());
                }
                arrDist.Add(ToStringDefaultEnum(GetControlParamDefValue(9)));
                arrLower.Add(0);
                arrUpper.Add(3);
            }
            else if (String.Compare(_strFunction, "PsiCertified", true) == 0)
            {
                // PsiCertified has two fixed entries with empty symbols. Missing arguments are
                // padded with empty text, and extra ones are dropped.
                _arrDistParamNames.Clear();
                _arrDistParamSymbols.Clear();
                _arrDistParamNames.Add("Cert.Name");
                _arrDistParamNames.Add("Col Name");
                _arrDistParamSymbols.Add(""); 
                _arrDistParamSymbols.Add(""); 
                
                arrParamNames.Add("Cert.Name");
                arrParamNames.Add("Col Name");
                arrDist.Add("");
                arrDist.Add("");
                arrLower.Add(Double.NegativeInfinity);
                arrLower.Add(Double.NegativeInfinity);
                arrUpper.Add(Double.PositiveInfinity);
                arrUpper.Add(Double.PositiveInfinity);
                while (arrDistParams.Count < _arrDistParamNames.Count)
                {
                    arrDistParams.Add("");
                    arrParamIsFunc.Add(false);
                    arrDistParams1.Add(new DistributionParser(this));
                }
                while (arrDistParams.Count > _arrDistParamNames.Count)
                    arrDistParams.RemoveAt(arrDistParams.Count - 1);
            }
            else
            {
                // Any other name must be an engine distribution; an unknown name returns false.
                using (RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty())
                {
                    using (RiskSolver.RSE.Distribution distribution = new RiskSolver.RSE.Distribution())
                    {
                        try
                        {
                            distProp.FcnName = _strFunction;

                            if (distProp.DistType == RiskSolver.RSE.Distribution_Type.None)
                                return false;

                            InitNamesSymbols(distProp);

                            // Main form: the first NumParams arguments take engine names, default
                            // texts and bounds. Further arguments are named after their control
                            // function, or "Param" when plain, with infinite bounds and empty
                            // defaults.
                            if (distProp.FcnName == _strFunction)
                            {
                                distribution.DistType = distProp.DistType;
                                for (int i = 0; i < distProp.NumParams; ++i)
                                {
                                    arrParamNames.Add(distProp.ParamNames[i]);
                                    arrDist.Add(distribution.Params[i].ToString());
                                    arrLower.Add(distProp.ParamLower[i]);
                                    arrUpper.Add(distProp.ParamUpper[i]);
                                }
                                for (int i = distProp.NumParams; i < arrDistParams.Count; ++i)
                                {
                                    if (arrParamIsFunc[i])
                                    {
                                        if (String.Compare(arrDistParams1[i].Function, "PsiLock", true) == 0)
                                            arrParamNames.Add(PropertyFunc.PSI_LOCK_PARAM);
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiName", true) == 0)
                                            arrParamNames.Add(PropertyFunc.PSI_NAME_PARAM);
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiSeed", true) == 0)
                                            arrParamNames.Add(PropertyFunc.PSI_SEED_PARAM);
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiShift", true) == 0)
                                            arrParamNames.Add(PropertyFunc.PSI_SHIFT_PARAM);
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiTruncate", true) == 0)
                                            arrParamNames.Add(PropertyFunc.PSI_TRUNCATE_PARAM);
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiTruncateP", true) == 0)
                                            arrParamNames.Add(PropertyFunc.PSI_TRUNCATE_PARAM);
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiCensor", true) == 0)
                                            arrParamNames.Add(PropertyFunc.PSI_CENSOR_PARAM);
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiBaseCase", true) == 0)
                                            arrParamNames.Add(PropertyFunc.PSI_BASECASE_PARAM);
                                        else
                                        {
                                            arrDistParams.RemoveAt(arrDistParams.Count - 1);
                                            arrParamIsFunc.RemoveAt(arrParamIsFunc.Count - 1);
                                            arrDistParams1.RemoveAt(arrDistParams1.Count - 1);
                                        }
                                    }
                                    else
                                        arrParamNames.Add("Param");
                                    arrLower.Add(Double.NegativeInfinity);
                                    arrUpper.Add(Double.PositiveInfinity);
                                    arrDist.Add("");
                                }

                                // Only arguments actually present become entries. A call with
                                // fewer arguments than the engine expects gets fewer entries, and
                                // GetDistParams passes fewer values.
                                for (int i = 0; i < arrDistParams.Count; ++i)
                                    _Params.Add(new DistParam(this, arrParamNames[i], arrDistParams[i], arrDist[i],
                                                               arrParamIsFunc[i], arrDistParams1[i], (String.Compare(arrDistParams1[i].Function, "PsiLock", true) == 0),
                                                               arrLower[i], arrUpper[i]));
                                return true;
                            }
                            else if (distProp.AltFcnName == _strFunction)
                            {
                                // Alternate form: plain arguments come in pairs, and the first of
                                // each pair becomes the entry name. For example, arguments "a",
                                // "1", "b", "2" and PsiSeed(3) give entries a=1, b=2 and a seed
                                // entry with empty value text.
                                List<string> arrTempParams = new List<string>();
                                List<bool> arrTempFunc = new List<bool>();
                                List<DistributionParser> arrTempParams1 = new List<DistributionParser>();
                                for (int i = 0; i < arrDistParams.Count; )
                                {
                                    arrTempFunc.Add(arrParamIsFunc[i]);
                                    arrTempParams1.Add(arrDistParams1[i]);
                                    if (arrParamIsFunc[i])
                                    {
                                        bool bDone = false;
                                        if (String.Compare(arrDistParams1[i].Function, "PsiLock", true) == 0)
                                        { arrParamNames.Add(PropertyFunc.PSI_LOCK_PARAM); bDone = true; }
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiName", true) == 0)
                                        { arrParamNames.Add(PropertyFunc.PSI_NAME_PARAM); bDone = true; }
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiSeed", true) == 0)
                                        { arrParamNames.Add(PropertyFunc.PSI_SEED_PARAM); bDone = true; }
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiShift", true) == 0)
                                        { arrParamNames.Add(PropertyFunc.PSI_SHIFT_PARAM); bDone = true; }
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiTruncate", true) == 0)
                                        { arrParamNames.Add(PropertyFunc.PSI_TRUNCATE_PARAM); bDone = true; }
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiTruncateP", true) == 0)
                                        { arrParamNames.Add(PropertyFunc.PSI_TRUNCATE_PARAM); bDone = true; }
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiCensor", true) == 0)
                                        { arrParamNames.Add(PropertyFunc.PSI_CENSOR_PARAM); bDone = true; }
                                        else if (String.Compare(arrDistParams1[i].Function, "PsiBaseCase", true) == 0)
                                        { arrParamNames.Add(PropertyFunc.PSI_BASECASE_PARAM); bDone = true; }
                                        // A recognized control argument takes one slot, with empty
                                        // value text, since its content lives in its child parser.
                                        if (bDone)
                                        {
                                            arrLower.Add(Double.NegativeInfinity);
                                            arrUpper.Add(Double.PositiveInfinity);
                                            arrDist.Add("");
                                            arrTempParams.Add("");
                                            ++i;
                                            continue;
                                        }
                                    }
                                    arrParamNames.Add(arrDistParams[i]);
                                    arrDist.Add("");
                                    arrLower.Add(Double.NegativeInfinity);
                                    arrUpper.Add(Double.PositiveInfinity);
                                    ++i;
                                    // An unpaired trailing name gets empty value text.
                                    if (i < arrDistParams.Count)
                                        arrTempParams.Add(arrDistParams[i]);
                                    else
                                        arrTempParams.Add("");
                                    ++i;
                                }
                                for (int i = 0; i < arrTempParams.Count; ++i)
                                    _Params.Add(new DistParam(this, arrParamNames[i], arrTempParams[i], arrDist[i],
                                                               arrTempFunc[i], arrTempParams1[i], (String.Compare(arrTempParams1[i].Function, "PsiLock", true) == 0),
                                                                arrLower[i], arrUpper[i]));
                                return true;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Reached by control functions, by PsiCertified, and by engine errors caught above.
            // Arguments beyond the known names reuse the last name.
            for (int i = 0; i < arrDistParams.Count; ++i)
                _Params.Add(new DistParam(this, (i < arrParamNames.Count) ? arrParamNames[i] : arrParamNames[arrParamNames.Count - 1],
                                                arrDistParams[i], arrDist[i],
                                                 arrParamIsFunc[i], arrDistParams1[i], (String.Compare(arrDistParams1[i].Function, "PsiLock", true) == 0),
                                                arrLower[i], arrUpper[i]));
            return true;
        }
        /// <summary>
        /// Engine parameter count for the function. It is 2 for PsiCertified, and 0 for an unknown
        /// name or when the engine throws.
        /// </summary>
        public int NumParams
        {
            get
            {
                if (String.Compare(_strFunction, "PsiCertified", true) == 0)
                    return 2;
                try
                {
                    using (RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty())
                    {
                        distProp.FcnName = _strFunction;

                        return (distProp.DistType == RiskSolver.RSE.Distribution_Type.None) ? 0 : distProp.NumParams;
                    }
                }
                catch
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Engine control parameter count. PsiCertified borrows the count of a Normal distribution;
        /// an unknown name or an engine error gives 0.
        /// </summary>
        public int NumControlParams
        {
            get
            {
                if (String.Compare(_strFunction, "PsiCertified", true) == 0)
                    using (RiskSolver.RSE.Distribution distribution = new RiskSolver.RSE.Distribution())
                    {
                        distribution.DistType = RiskSolver.RSE.Distribution_Type.Normal;
                        return distribution.NumControlParams;
                    }

                try
                {
                    using (RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty())
                    {
                        using (RiskSolver.RSE.Distribution distribution = new RiskSolver.RSE.Distribution())
                        {
                            distProp.FcnName = _strFunction;
                            distribution.DistType = distProp.DistType;
                            return (distProp.DistType == RiskSolver.RSE.Distribution_Type.None) ? 0 : distribution.NumControlParams;
                        }
                    }
                }
                catch
                {
                    return 0;
                }
            }
        }
        public bool Parse(string strFormula)
        {
            return Parse(strFormula, 0);
        }
        /// <summary>
        /// Parses the distribution call at position nSelectedDist among the calls in the formula,
        /// where a negative index means the first. Returns false when there is no such call or it
        /// cannot be parsed. On success every control function exists as an entry, taken from the
        /// formula or added with defaults, and DistributionChanged is raised.
        /// </summary>
        public bool Parse(string strFormula, int nSelectedDist)
        {
            // Clears previous entries first, since ParseInternal only appends.
            Init();
            int nDistPos = FindDistPos(strFormula, nSelectedDist);
            if (nDistPos < 0)
                return false;
            if (!ParseInternal(strFormula, nDistPos))
                return false;
            // Added after the parsed arguments, so control entries always follow the
            // distribution's own parameters.
            _Params.AddProperty(PropertyFunc.PSI_LOCK_PARAM, "PsiLock", new string[0]);
            _Params.AddProperty(PropertyFunc.PSI_NAME_PARAM, "PsiName", new string[0]);
            _Params.AddProperty(PropertyFunc.PSI_SEED_PARAM, "PsiSeed", new string[] { GetControlParamDefValue(3).ToString() });
            _Params.AddProperty(PropertyFunc.PSI_SHIFT_PARAM, "PsiShift", new string[] { GetControlParamDefValue(0).ToString() });
            _Params.AddProperty(PropertyFunc.PSI_TRUNCATE_PARAM, "PsiTruncate", new string[] { GetControlParamDefValue(1).ToString(), GetControlParamDefValue(2).ToString() });
            _Params.AddProperty(PropertyFunc.PSI_CENSOR_PARAM, "PsiCensor", new string[] { GetControlParamDefValue(4).ToString(), GetControlParamDefValue(5).ToString() });
            _Params.AddProperty(PropertyFunc.PSI_BASECASE_PARAM, "PsiBaseCase", new string[] { GetControlParamDefValue(6).ToString() });
            // For the RSB product setting, shift, cutoffs, seed, censor bounds and base case are
            // set to engine defaults, replacing any values parsed from the formula. Each change is
            // raised as an event unless StopEvents is set.
            if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
            {
                _Params[PropertyFunc.PSI_SHIFT_PARAM].Value   = GetControlParamDefValue(0).ToString();
                _Params[PropertyFunc.PSI_LCUT_PARAM].Value    = GetControlParamDefValue(1).ToString();
                _Params[PropertyFunc.PSI_UCUT_PARAM].Value    = GetControlParamDefValue(2).ToString();
                _Params[PropertyFunc.PSI_SEED_PARAM].Value    = GetControlParamDefValue(3).ToString();
                _Params[PropertyFunc.PSI_LCENS_PARAM].Value   = GetControlParamDefValue(4).ToString();
                _Params[PropertyFunc.PSI_UCENS_PARAM].Value   = GetControlParamDefValue(5).ToString();
                _Params[PropertyFunc.PSI_BASECASE_PARAM].Value = GetControlParamDefValue(6).ToString();
            }

            // Marks the arguments that take ranges or arrays for each table-based function. A call
            // with fewer arguments throws out of range, and the catch leaves the remaining flags
            // unset.
            try
            {
                if (String.Compare(_strFunction, "PsiSip", true) == 0)
                    _Params[0].Multirange = true;
                else if (String.Compare(_strFunction, "PsiResample", true) == 0)
                    _Params[0].Multirange = true;
                else if (String.Compare(_strFunction, "PsiSlurp", true) == 0)
                    _Params[0].Multirange = true;
                else if (String.Compare(_strFunction, "PsiCumul", true) == 0)
                {
                    _Params[2].Multirange = true;
                    _Params[3].Multirange = true;
                }
                else if (String.Compare(_strFunction, "PsiCumulD", true) == 0)
                {
                    _Params[2].Multirange = true;
                    _Params[3].Multirange = true;
                }
                else if (String.Compare(_strFunction, "PsiDiscrete", true) == 0)
                {
                    _Params[0].Multirange = true;
                    _Params[1].Multirange = true;
                }
                else if (String.Compare(_strFunction, "PsiDisUniform", true) == 0)
                    _Params[0].Multirange = true;
                else if (String.Compare(_strFunction, "PsiGeneral", true) == 0)
                {
                    _Params[2].Multirange = true;
                    _Params[3].Multirange = true;
                }
                else if (String.Compare(_strFunction, "PsiHistogram", true) == 0)
                    _Params[2].Multirange = true;
                else if (String.Compare(_strFunction, "PsiMetalog", true) == 0)
                    _Params[2].Multirange = true;
                else if (String.Compare(_strFunction, "PsiMetalog2", true) == 0)
                    _Params[0].Multirange = true;
                else if (String.Compare(_strFunction, "PsiMetalogSPT", true) == 0)
                    _Params[2].Multirange = true;
            }
            catch {}
            OnDistributionChanged();
            return true;
        }
        //------------------------------
        public void SetDistribution(RiskSolver.RSE.Distribution dist)
        {
            // Events are held back while entries are rebuilt, and one DistributionChanged is
            // raised at the end. StopEvents ends false whatever it was before.
            _bStopEvents = true;
            // Init also clears the surrounding text, so Formula afterwards gives only the call
            // itself.
            Init();
            try
            {
                using (RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty())
                {
                    using (RiskSolver.RSE.Distribution distribution = new RiskSolver.RSE.Distribution())
                    {
                        // A default distribution of the same type supplies the default text for
                        // each slot, and distProp supplies names and bounds.
                        distProp.DistType = dist.DistType;
                        distribution.DistType = dist.DistType;
                        _strFunction = distProp.FcnName;

                        for (int i = 0; i < distProp.NumParams ; ++i)
                        {
                            // When the distribution holds more values than the engine declares,
                            // the last declared slot collects all remaining values into a braced
                            // literal. With 3 declared and 5 held, slot 2 becomes "{v2, v3, v4}".
                            if( i < distProp.NumParams - 1 || distProp.NumParams == dist.NumParams)
                                _Params.Add(new DistParam(this, distProp.ParamNames[i], dist.Params[i].ToString(), distribution.Params[i].ToString(),
                                                        false, new DistributionParser(),false,
                                                        distProp.ParamLower[i], distProp.ParamUpper[i]));
                            else
                            {
                                List<double> arr = new List<double>();
                                for (int j = i; j < dist.NumParams; ++j)
                                    arr.Add(dist.Params[j]);
                                string str = "{";
                                for (int j = 0; j < arr.Count; ++j)
                                {
                                    if (j == 0)
                                        str += arr[j].ToString();
                                    else
                                        str += ", " + arr[j].ToString();
                                }
                                str += "}";
                                _Params.Add(new DistParam(this, distProp.ParamNames[i], str, distribution.Params[i].ToString(),
                                                            false, new DistributionParser(), false,
                                                            distProp.ParamLower[i], distProp.ParamUpper[i]));
                            }
                        }
                        // Control entries are added with defaults, then set from the
                        // distribution's control values in slots 0 to 6. These assignments are
                        // ignored while LockParamValues is set.
                        _Params.AddProperty(PropertyFunc.PSI_LOCK_PARAM, "PsiLock", new string[0]);
                        _Params.AddProperty(PropertyFunc.PSI_NAME_PARAM, "PsiName", new string[0]);
                        _Params.AddProperty(PropertyFunc.PSI_SEED_PARAM, "PsiSeed", new string[] { GetControlParamDefValue(3).ToString() });
                        _Params.AddProperty(PropertyFunc.PSI_SHIFT_PARAM, "PsiShift", new string[] { GetControlParamDefValue(0).ToString() });
                        _Params.AddProperty(PropertyFunc.PSI_TRUNCATE_PARAM, "PsiTruncate", new string[] { GetControlParamDefValue(1).ToString(), GetControlParamDefValue(2).ToString() });
                        _Params.AddProperty(PropertyFunc.PSI_CENSOR_PARAM, "PsiCensor", new string[] { GetControlParamDefValue(4).ToString(), GetControlParamDefValue(5).ToString() });
                        _Params.AddProperty(PropertyFunc.PSI_BASECASE_PARAM, "PsiBaseCase", new string[] { GetControlParamDefValue(6).ToString() });

                        double[] arrControlParams = dist.ControlParams.Array;
                        _Params[PropertyFunc.PSI_SHIFT_PARAM].Value   = arrControlParams[0].ToString();
                        _Params[PropertyFunc.PSI_LCUT_PARAM].Value    = arrControlParams[1].ToString();
                        _Params[PropertyFunc.PSI_UCUT_PARAM].Value    = arrControlParams[2].ToString();
                        _Params[PropertyFunc.PSI_SEED_PARAM].Value    = arrControlParams[3].ToString();
                        _Params[PropertyFunc.PSI_LCENS_PARAM].Value   = arrControlParams[4].ToString();
                        _Params[PropertyFunc.PSI_UCENS_PARAM].Value   = arrControlParams[5].ToString();
                        _Params[PropertyFunc.PSI_BASECASE_PARAM].Value = arrControlParams[6].ToString();
                    }
                }
            }
            catch {}
            _bStopEvents = false;
            OnDistributionChanged();
        }

        //------------------------------
        public static bool ToDouble(string str, out double f)
        {
            // Returns false with f equal to 0 for empty or non-numeric text.
            f = 0;
            str = str.Trim();
            if (str == "")
                return false;
            bool bPerc = false;
            // A trailing percent sign divides the number by 100, so " 12.5% " gives 0.125. Parsing
            // uses the current culture.
            if (str[str.Length - 1] == '%')
            {
                bPerc = true;
                str = str.Substring(0, str.Length - 1);
            }
            if (!Double.TryParse(str, out f ) )
                return false;
            if (bPerc)
                f /= 100;
            return true;
        }
        /// <summary>
        /// Adds the active worksheet to an address with no "!", so "A1:A5" on sheet Data becomes
        /// "'Data'!A1:A5". With no worksheet set, the text is returned unchanged.
        /// </summary>
        public string FormRange(string str)
        {
            return (str.IndexOf('!') < 0 && ActiveWorksheet != null) ? "'" + ActiveWorksheet.Name + "'!" + str : str;
        }
        /// <summary>
        /// Engine limits count as infinite: any value at or beyond MINF or PINF is treated as an
        /// open bound.
        /// </summary>
        static bool IsNegativeInfinity(double d)
        {
          return d <= new RiskSolver.RSE.Constants().MINF;
        }
        static bool IsPositiveInfinity(double d)
        {
          return d >= new RiskSolver.RSE.Constants().PINF;
        }
        public RiskSolver.RSE.Distribution CreateDistribution(Excel._Worksheet wksForm)
        {
            // The previous sheet is remembered only when a sheet is passed, so the finally block
            // can reactivate it.
            object oldSheet = wksForm != null ? Global.Application.ActiveSheet : null;
            RiskSolver.RSE.Distribution ret = new RiskSolver.RSE.Distribution();
            // With nothing parsed, a default distribution is returned before the application is
            // touched.
            if (_strFunction == "")
                return ret;

            bool bScreen = wksForm != null ? Global.Application.ScreenUpdating : true;
            try { 
                if ( wksForm != null ) {
                    Global.Application.ScreenUpdating = false;
                }
            }
            catch {}
            try
            {
                // Unqualified references in parameter text resolve against the active sheet, so
                // the given sheet is activated while values are read.
                if (wksForm != null && wksForm != Global.Application.ActiveSheet)
                    wksForm.Activate();
            }
            catch
            {
                // If activation fails, screen updating is restored, the error is recorded and
                // shown unless InternalExceptions is set, and null is returned instead of a
                // distribution.
                try{
                  Global.Application.ScreenUpdating = bScreen;
                } catch {
                }
                _strException = "Cannot activate worksheet '" + wksForm.Name + "'.";
                if (!_bInternalExceptions)
                    Global.ShowError(_strException);
                return null;
            }

            try
            {
                using (RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty())
                {
                    distProp.FcnName = _strFunction;

                    if (distProp.DistType != RiskSolver.RSE.Distribution_Type.None)
                    {
                        // Only the main function name passes values by position. An alternate name
                        // passes them by name through TranslateAlts.
                        bool bMain = (distProp.FcnName == _strFunction);
                        ret.DistType = distProp.DistType;
                        if (bMain)
                        {
                            // Slurp needs a data argument; a call without one returns type None.
                            if (ret.DistType == RiskSolver.RSE.Distribution_Type.Slurp)
                            {
                                if (Params.NormalParamCount < 1)
                                { ret.DistType = RiskSolver.RSE.Distribution_Type.None; return ret; }

                                Excel.Range wksRange = null;
                                try
                                {
                                    // A data argument that is not a range address and not a braced
                                    // literal makes the result type None.
                                    wksRange = Global.Application[FormRange(_Params[0].Formula), System.Type.Missing] as Excel.Range;
                                }
                                catch
                                {
                                    if (_Params[0].Formula !="" && _Params[0].Formula[0]!='{')
                                    { ret.DistType = RiskSolver.RSE.Distribution_Type.None; return ret; }
                                }

                                // The second argument picks the column, 1 by default. A
                                // non-integer makes the result type None.
                                int n = 1;
                                if (Params.NormalParamCount > 1 && !Int32.TryParse(Params[1].Formula, out n))
                                { ret.DistType = RiskSolver.RSE.Distribution_Type.None; return ret; }

                                // Locks and events are lifted so the data argument can briefly
                                // point at the chosen column. For data "A1:C10" and column 2, the
                                // value becomes "$B$1:$B$10" before its cells are read.
                                bool bLockParamValue = LockParamValues; LockParamValues = false;
                                string strParam0Value = _Params[0].Value;
                                bool bStopEvents = _bStopEvents; _bStopEvents = true;
                                if (wksRange != null)
                                {
                                    try
                                    {
                                        wksRange = (Excel.Range)wksRange.Columns[n, System.Type.Missing];
                                        _Params[0].Value = wksRange.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false, System.Type.Missing);
                                    }
                                    catch
                                    {
                                        _Params[0].Value = "";
                                    }
                                }
                                // The original text is restored right after reading, so the column
                                // substitution never shows in Formula.
                                double [] arrD = (double[])_Params[0].ValueToArray().Clone();
                                _Params[0].Value = strParam0Value;
                                _bStopEvents = bStopEvents;
                                LockParamValues = bLockParamValue;

                                ret.NumParams = arrD.Length;
                                for (int i = 0; i < arrD.Length; ++i)
                                {
                                    ret.Params[i] = arrD[i];
                                }

                            }
                            else
                            {
                                // Values of all normal entries, with arrays expanded. If the
                                // engine rejects the count or a value, the result type becomes
                                // None.
                                List<double> arrD = GetDistParams();
                                try
                                {
                                    ret.NumParams = arrD.Count;
                                    for (int i = 0; i < ret.NumParams; ++i)
                                    {
                                        ret.Params[i] = arrD[i];
                                    }
                                }
                                catch
                                {
                                    ret.DistType = RiskSolver.RSE.Distribution_Type.None;
                                    return ret;
                                }
                            }
                        }
                        else
                        {
                            // Names and values of the normal entries, in order, passed for the
                            // engine to map to its own parameters. Engine errors are ignored.
                            int nCount = 0;
                            for (int i = 0; i < _Params.Count; ++i)
                            {
                                if (!_Params[i].IsControlParam) nCount++;
                            }
                            
                            string[] arrParamNames = new string[nCount];
                            double[] arrParamValues = new double[nCount]; 

                            int nPos1 = 0;
                            int nPos2;
                            for (nPos2 = 0; nPos1 < _Params.Count; nPos1++)
                            {
                                if (!_Params[nPos1].IsControlParam)
                                {
                                    arrParamNames[nPos2] = _Params[nPos1].Name;
                                    arrParamValues[nPos2] = _Params[nPos1].ValueToDouble();
                                    nPos2++;
                                }
                            }
                            try
                            {
                                ret.TranslateAlts(arrParamNames, arrParamValues);
                            }
                            catch { }
                        }
                        if (ret.DistType != RiskSolver.RSE.Distribution_Type.None)
                        {
              
                            // Cutoff and censor types come from their type entries when present
                            // and set, and are 0 otherwise.
                            RiskSolver.RSE.DistBound_Type eCt = (RiskSolver.RSE.DistBound_Type)
                             ((Params[PropertyFunc.PSI_CENSOR_TYPE] != null && Params[PropertyFunc.PSI_CENSOR_TYPE].IsControlParamDefined) ?
                                Params[PropertyFunc.PSI_CENSOR_TYPE].ValueToDouble() : 0);
                            RiskSolver.RSE.DistBound_Type eTr = (RiskSolver.RSE.DistBound_Type)
                             ((Params[PropertyFunc.PSI_CUT_TYPE]    != null && Params[PropertyFunc.PSI_CUT_TYPE].IsControlParamDefined) ?
                                Params[PropertyFunc.PSI_CUT_TYPE].ValueToDouble() : 0);

                           // A bound that is not set becomes the engine's MINF or PINF.
                           double fLC = Params[PropertyFunc.PSI_LCENS_PARAM].IsControlParamDefined ? Params[PropertyFunc.PSI_LCENS_PARAM].ValueToDouble() : new RiskSolver.RSE.Constants().MINF;
                           double fUC = Params[PropertyFunc.PSI_UCENS_PARAM].IsControlParamDefined ? Params[PropertyFunc.PSI_UCENS_PARAM].ValueToDouble() : new RiskSolver.RSE.Constants().PINF;
                           double fLT = Params[PropertyFunc.PSI_LCUT_PARAM].IsControlParamDefined ? Params[PropertyFunc.PSI_LCUT_PARAM].ValueToDouble() : new RiskSolver.RSE.Constants().MINF;
                           double fUT = Params[PropertyFunc.PSI_UCUT_PARAM].IsControlParamDefined ? Params[PropertyFunc.PSI_UCUT_PARAM].ValueToDouble() : new RiskSolver.RSE.Constants().PINF;
                           // Without an explicit censor type, the global censor type applies, and
                           // each infinite censor bound takes the global bound unless that is NaN.
                           if (eCt == RiskSolver.RSE.DistBound_Type.None)
                            {
                                eCt = (RiskSolver.RSE.DistBound_Type)Global.ResourceLocator.CensorType;
                                if (IsNegativeInfinity(fLC))
                                    if (!Double.IsNaN(Global.ResourceLocator.LowerCensor))
                                        fLC = Global.ResourceLocator.LowerCensor;
                                    else
                                        fLC = new RiskSolver.RSE.Constants().MINF;
                                if (IsPositiveInfinity(fUC))
                                    if (!Double.IsNaN(Global.ResourceLocator.UpperCensor))
                                        fUC = Global.ResourceLocator.UpperCensor;
                                    else
                                        fUC = new RiskSolver.RSE.Constants().PINF;

                            }
                            
                            // Cutoffs use the global settings the same way.
                            if ( eTr == RiskSolver.RSE.DistBound_Type.None)
                            {
                                eTr = (RiskSolver.RSE.DistBound_Type)Global.ResourceLocator.CutoffType;
                                if (IsNegativeInfinity(fLT))
                                    if (!Double.IsNaN(Global.ResourceLocator.LowerCutoff))
                                        fLT = Global.ResourceLocator.LowerCutoff;
                                    else
                                        fLT = new RiskSolver.RSE.Constants().MINF;
                                if (IsPositiveInfinity(fUT))
                                    if (!Double.IsNaN(Global.ResourceLocator.UpperCutoff))
                                        fUT = Global.ResourceLocator.UpperCutoff;
                                    else
                                        fUT = new RiskSolver.RSE.Constants().PINF;

                            }
                            // Percentile and standard-deviation bounds are turned into value
                            // bounds by the engine, but only when at least one bound is finite.
                            if (!IsNegativeInfinity(fLC) || !IsPositiveInfinity(fUC))
                            {
                              if (eCt == RiskSolver.RSE.DistBound_Type.Perc || eCt == RiskSolver.RSE.DistBound_Type.Stdev)
                                 ret.ComputeBounds(eCt, fLC, fUC, out fLC, out fUC);
                            }
                            if (!IsNegativeInfinity(fLT) || !IsPositiveInfinity(fUT))
                            {
                              if (eTr == RiskSolver.RSE.DistBound_Type.Perc || eTr == RiskSolver.RSE.DistBound_Type.Stdev)
                                 ret.ComputeBounds(eTr, fLT, fUT, out fLT, out fUT);
                            }
                            // Control slots are written in the engine's order: 0 shift, 1 and 2
                            // cutoffs, 3 seed, 4 and 5 censor bounds, 6 base case (NaN when
                            // blank), 8 cutoff type, 9 censor type. Slot 7 keeps its prior value.
                            ret.ControlParams[0] = Params[PropertyFunc.PSI_SHIFT_PARAM].ValueToDouble();
                            ret.ControlParams[1]    = fLT;
                            ret.ControlParams[2]    = fUT;
                            ret.ControlParams[3]    = Params[PropertyFunc.PSI_SEED_PARAM].ValueToDouble();
                            ret.ControlParams[4]   = fLC;
                            ret.ControlParams[5]   = fUC;
                            ret.ControlParams[6] = Params[PropertyFunc.PSI_BASECASE_PARAM].ValueToString() == "" ? Double.NaN : Params[PropertyFunc.PSI_BASECASE_PARAM].ValueToDouble();
                            ret.ControlParams[8]       = (double)eTr;
                            ret.ControlParams[9]     = (double)eCt;
                        }
                    }
                }
            }
            catch (Exception e9)
            {
                // Errors after activation are shown and the partly filled distribution is still
                // returned.
                Global.ShowError(e9);
            }
            finally
            {
                // The previous sheet is reactivated by late binding, since it is held as a plain
                // object, and screen updating gets its saved state back.
                if (wksForm != null && oldSheet != Global.Application.ActiveSheet)
                    oldSheet.GetType().InvokeMember("Activate", BindingFlags.InvokeMethod, null, oldSheet, new object[0]);
                try{
                  Global.Application.ScreenUpdating = bScreen;
                } catch {
                }
            }
            return ret;
        }


        /// <summary>
        /// Returns a new engine property object that the caller must dispose. A name the engine
        /// rejects leaves it at its initial state.
        /// </summary>
        public RiskSolver.RSE.DistributionProperty CreateDistributionProperty()
        {
            RiskSolver.RSE.DistributionProperty ret = new RiskSolver.RSE.DistributionProperty();
            if (_strFunction == "")
                return ret;
            try
            {
                ret.FcnName = _strFunction;
            }
            catch {}
            return ret;
        }
        /// <summary>
        /// True when the parsed name, ignoring case, is the engine's alternate name for its
        /// distribution.
        /// </summary>
        public bool AltForm
        {
            get
            {
                if (_strFunction == "")
                    return false;
                using (RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty())
                {
                    distProp.FcnName = _strFunction;
                    return String.Compare(distProp.AltFcnName, _strFunction, true) == 0;
                }
            }
        }

        public DistParamCollection Params
        {
            get { return _Params; }
        }

        /// <summary>
        /// Flattens the normal entries into engine parameter values, stopping at the first control
        /// entry. For PsiDiscrete({10,20},{0.5,0.5}) it yields 10, 20, 0.5, 0.5.
        /// </summary>
        public List<double> GetDistParams()
        {
            List<double> arrRet0 = new List<double>();
            for (int i = 0; i < _Params.Count; ++i)
            {
                if (_Params[i].IsControlParam)
                    break;
                double[] arr = _Params[i].ValueToArray();
                for (int j = 0; j < arr.Length; ++j)
                    arrRet0.Add(arr[j]);
            }
            return arrRet0;
        }



        /// <summary>
        /// Rebuilds the whole formula: left text, the call, then right text. Returns empty text
        /// when nothing is parsed or an error occurs.
        /// </summary>
        public string Formula
        {
            get
            {
                if (_strFunction == "")
                    return "";
                if (String.Compare(_strFunction, "PsiName", true) == 0)
                {
                    // PsiName is written with its single argument in double quotes.
                    if (Params.Count == 1)
                        return _strFunction + "(\"" + Params[0].Value2 + "\")";
                    return "";
                }

                string strParam;
                    bool bAltForm = true;
                    try
                    {
                        if (String.Compare(_strFunction, "PsiCertified", true) != 0)
                        {
                            using (RiskSolver.RSE.DistributionProperty distProp = CreateDistributionProperty())
                            {
                                // The flag is true when the parsed name is the main engine name,
                                // and for PsiCertified.
                                bAltForm = (String.Compare(_strFunction, distProp.FcnName, true) == 0);
                            }
                        }

                        strParam = _strFunction + "(";
                        bool bFirst = true;
                        // Positional output: every entry that IsDefined accepts, joined by commas.
                        // With values 0 and 1 and a changed seed, the result is
                        // "PsiX(0,1,PsiSeed(7))".
                        if (bAltForm)
                        {
                          int nPos = 0;
                          int added = 0;
                          for (; nPos < Params.Count; nPos++)
                          {
                            if( Params[nPos].IsDefined)
                            {
                              string s = Params[nPos].Formula;
                              if (!Params[nPos].IsFunction)
                                if (String.Compare(_strFunction, "PsiCertified", true) == 0 && !String.IsNullOrEmpty(s))
                                {
                                  // For PsiCertified the first argument is always quoted. Later
                                  // arguments are quoted only when they are neither numbers nor
                                  // something the application accepts as a range.
                                  if (nPos == 0 && String.Compare(_strFunction, "PsiCertified", true) == 0)
                                    s = '"' + s + '"';
                                  else
                                  {
                                    double fVal;
                                    if (!Double.TryParse(s,out fVal))
                                        try
                                        {
                                            object a = Global.Application[s, System.Type.Missing];
                                        }
                                        catch
                                        {
                                            //Don't quote if it is a range
                                            s = '"' + s + '"';
                                        }
                                  }
                                }
                                // A NaN value leaves its argument slot empty.
                                if (String.Compare(s, "nan", true ) == 0)
                                    s = "";
                              if (added != 0)
                                strParam += "," + s;
                              else
                                strParam += s; 
                              ++added;
                              bFirst = false;
                           }
                          }
                        }
                        else
                        {
                          // Alternate output: control entries appear when defined, and each other
                          // entry is written as its name followed by its value.
                          int nPos=0;
                          int added = 0;
                          for (; nPos < Params.Count; ++nPos)
                          {
                            if( Params[nPos].IsControlParam)
                            {
                              if( Params[nPos].IsDefined)
                              {
                                if (added != 0)
                                  strParam += "," + Params[nPos].Formula;
                                else
                                  strParam += Params[nPos].Formula;
                                ++added;
                                bFirst = false;
                              }
                            }
                            else
                            {
                                    string s = Params[nPos].Name;
                                    s += ",";
                                    s += Params[nPos].Formula;
                                if (added != 0)
                                  strParam += "," + s;
                                else
                                  strParam += s; 
                                ++added;
                                bFirst = false;
                            }
                          }
                        }
                        // Correlation, certify and copula arguments set aside during parsing are
                        // appended unchanged.
                        for (int i = 0; i < _fixedParams.Count; ++i)
                        {
                            if (!bFirst)
                                strParam += ",";
                            strParam += _fixedParams[i];
                            bFirst = false;
                        }
                        // Trailing commas left by empty arguments are removed, so "PsiX(1,2,,"
                        // becomes "PsiX(1,2".
                        for (int i = strParam.Length - 1; i >= 0; --i)
                        {
                            if (strParam[i] != ',')
                                break;
                            strParam = strParam.Substring(0, i);
                        }
                        strParam += ")";
                        return _strLeftForm + strParam + _strRightForm;
                    }
                    catch
                    {
                        return "";
                    }
            }
        }
        public string Function
        {
          get { return _strFunction; }
        }
        /// <summary>
        /// Finds the start of every call to a name in Parser.DistFuncs by searching, ignoring case,
        /// for the name followed by "(". Positions are returned in ascending order, and Parse,
        /// DistCallText and the DistType setter index into this list.
        /// </summary>
        public static List<int> FindDistPositions(string strFormula)
        {
            List<int> arrPositions = new List<int>();
            foreach (string strDistFunc in Parser.DistFuncs)
            {
                string strLower = strFormula.ToLower();
                string strSearch = strDistFunc.ToLower() + "(";
                int nPos = 0;
                while (nPos >= 0 && nPos < strLower.Length)
                {
                    nPos = strLower.IndexOf(strSearch, nPos);
                    if (nPos < 0)
                        break;
                    arrPositions.Add(nPos);
                    nPos += strSearch.Length;
                }
            }
            if (arrPositions.Count > 1)
                arrPositions.Sort();
            return arrPositions;
        }
        /// <summary>
        /// Returns the text of the n-th call, from its name to the matching parenthesis, skipping
        /// parentheses inside quoted text. If PsiX is listed, "=1+PsiX(A1,(B2))*2" with n 0 gives
        /// "PsiX(A1,(B2))". Unbalanced text returns everything from the call's start.
        /// </summary>
        public static string DistCallText(string strFormula, int n)
        {
            List<int> arrPositions = FindDistPositions(strFormula ?? "");
            if (n < 0 || n >= arrPositions.Count)
                return "";
            int nStart = arrPositions[n];
            int nOpen = strFormula.IndexOf('(', nStart);
            if (nOpen < 0)
                return "";
            int nDepth = 0;
            bool bInQuotes = false;
            for (int i = nOpen; i < strFormula.Length; ++i)
            {
                char ch = strFormula[i];
                if (ch == '"')
                    bInQuotes = !bInQuotes;
                else if (!bInQuotes && ch == '(')
                    ++nDepth;
                else if (!bInQuotes && ch == ')')
                {
                    if (--nDepth == 0)
                        return strFormula.Substring(nStart, i - nStart + 1);
                }
            }
            return strFormula.Substring(nStart);
        }
        /// <summary>
        /// Each point holds a call's start position in X and its name length up to "(" in Y;
        /// "=PsiX(1)" gives (1, 4).
        /// </summary>
        public static List<Point> FindDistPositionPoints(string strFormula)
        {
            List<int> arrPositions = FindDistPositions(strFormula);
            List<Point> arrPoints = new List<Point>();
            for (int i = 0; i < arrPositions.Count; ++i)
            {
                Point pt = new Point(arrPositions[i], strFormula.IndexOf('(', arrPositions[i]) - arrPositions[i]);
                arrPoints.Add(pt);
            }
            return arrPoints;
        }
        /// <summary>
        /// Returns the start of the selected call, the first call for a negative index, or -1 when
        /// the index is past the end.
        /// </summary>
        static int FindDistPos(string strFormula, int nSelectedDist)
        {
            List<int> arr = FindDistPositions(strFormula);
            if (nSelectedDist < 0)
            {
                if (arr.Count > 0)
                    return arr[0];
                return -1;
            }
            if (nSelectedDist < arr.Count)
                return arr[nSelectedDist];
            return -1;
        }
        //------------------------------
        public RiskSolver.RSE.Distribution_Type DistType
        {
            // Engine type for the parsed name, read through a temporary property object.
            get
            {
                using (RiskSolver.RSE.DistributionProperty distProp = CreateDistributionProperty())
                {
                    return distProp.DistType;
                }
            }

            // Replaces the current call with a default call of the given type, keeping the
            // surrounding text, or starting with "=" when there is none, and then parses it again.
            // Table-based types get fixed sample arguments; other types get the engine's defaults,
            // with NaN written as a blank.
            set
            {
                if (_bLockParamValues)
                    return;
                string strFormula = "";
                if (_strLeftForm != "")
                    strFormula = _strLeftForm;
                else
                    strFormula = "=";

                if (value == RiskSolver.RSE.Distribution_Type.Histogram)
                {
                    strFormula += "PsiHistogram(0, 4, {2,1,2,1})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.Discrete)
                {
                    strFormula += "PsiDiscrete({10,20,30,40}, {10,40,40,10})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.General)
                {
                    strFormula += "PsiGeneral(10, 50, {15,25,35,45}, {40,30,20,10})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.DiscreteUniform)
                {
                    strFormula += "PsiDisUniform({10,20,30,40})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.Cumulative)
                {
                    strFormula += "PsiCumul(10, 50, {10,20,30}, {0.3,0.5,0.9})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.CumulativeD)
                {
                    strFormula += "PsiCumulD(10,50,{10,20,30},{0.9,0.5,0.3})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.Sip || value == RiskSolver.RSE.Distribution_Type.Sip2)
                {
                    strFormula += "PsiSip({1,2,3,4,5})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.Slurp2 || value == RiskSolver.RSE.Distribution_Type.Slurp)
                {
                    strFormula += "PsiSlurp({1,2,3,4,5}, 1)";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.Resample2 || value == RiskSolver.RSE.Distribution_Type.Resample)
                {
                    strFormula += "PsiResample({1,2,3,4,5})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.Metalog)
                {
                    strFormula += "PsiMetalog(, , {33.4, 4.4, -1.5})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.Metalog2)
                {
                    strFormula += "PsiMetalog2({33.4, 4.4, -1.5})";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.MetalogSPT)
                {
                    strFormula += "PsiMetalogSPT(, , {35, 50, 75}, 0.1)";
                }
                else if (value == RiskSolver.RSE.Distribution_Type.Sip)
                {
                    strFormula += "PsiSip({1, 2, 3, 4})";
                }
                else
                {
                    RiskSolver.RSE.Distribution dist = new RiskSolver.RSE.Distribution();
                    RiskSolver.RSE.DistributionProperty distProp = new RiskSolver.RSE.DistributionProperty();
                    dist.DistType = value;
                    distProp.DistType = value;
                    strFormula += distProp.FcnName;
                    strFormula += "(";
                    for (int i = 0; i < dist.NumParams; ++i)
                    {
                        string s;
                        if (!Double.IsNaN(dist.Params[i]))
                            s = dist.Params[i].ToString();
                        else
                            s = "";
                        if (i == 0)
                            strFormula += s;
                        else
                            strFormula += ", " + s;
                    }
                    strFormula += ")";
                    dist.Dispose();
                    distProp.Dispose();
                }
                if (_strRightForm != "")
                    strFormula += _strRightForm;
                // Counts the calls that start before the replaced call, so Parse selects the new
                // call itself. With left text "=PsiA(1)+", one call precedes it and n is 1.
                int start = (_strLeftForm != "") ? _strLeftForm.Length : 1;
                int n = 0;
                List<int> arr = FindDistPositions(strFormula);
                foreach (int i in arr)
                {
                    if (i < start)
                        ++n;
                }
                Parse(strFormula, n);
            }
        }
        //------------------------------
        void Init()
        {
            // Clears everything parsed while keeping ActiveWorksheet, the flags and the handlers.
            _strFunction = _strLeftForm = _strRightForm = "";
            _Params.Clear();
            _fixedParams.Clear();
        }
        protected virtual void OnDistributionChanged()
        {
            // Raised only when events are not stopped and a handler is attached.
            if (!_bStopEvents && DistributionChanged != null)
                DistributionChanged(this, new EventArgs());
        }
        /// <summary>
        /// Copies the main function's parameter names and symbols in matching order for
        /// FindParamSymbol.
        /// </summary>
        private void InitNamesSymbols(RiskSolver.RSE.DistributionProperty distProp)
        {
            _arrDistParamNames.Clear();
            _arrDistParamSymbols.Clear();

            for (int i = 0; i < distProp.NumParams; ++i)
            {
                _arrDistParamNames.Add(distProp.ParamNames[i]);
                _arrDistParamSymbols.Add(distProp.ParamSymbols[i]);
            }
        }
        /// <summary>
        /// Searches from the end and ignores case. An unknown name gives empty text.
        /// </summary>
        string FindParamSymbol(string strParamName)
        {
            for (int i = _arrDistParamNames.Count - 1; i >= 0; --i)
            {
                if (String.Compare(_arrDistParamNames[i], strParamName, true) == 0)
                    return _arrDistParamSymbols[i];
            }
            return "";
        }
        /// <summary>
        /// Forces the control tables, and Parser's cached data, to be read again on next use.
        /// InitControlParams then sets the PropertyFunc names afresh.
        /// </summary>
        public static void ClearCachedStatics()
        {
            _arrControlParamsNames = null;
            _arrControlParamsDefValues = null;
            Parser.ClearCachedStatics();
        }
        /// <summary>
        /// Raw text of arguments kept out of the entries. Formula appends them, and Init and
        /// ParseInternal clear them.
        /// </summary>
        private List<string> _fixedParams = new List<string>();
        /// <summary>
        /// Clears the function name and entries so the parser produces nothing more. It holds no
        /// engine objects of its own to release.
        /// </summary>
        public void Dispose()
        {
            _strFunction = "";
            _Params.Clear();
        }
    }
}
