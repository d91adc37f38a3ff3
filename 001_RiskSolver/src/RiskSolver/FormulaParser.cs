/*
 * Finds the first built-in distribution call in a spreadsheet formula and rewrites it as a pattern
 * where each argument becomes a parameter placeholder, while the argument values are stored in the
 * FormulaGenerator's parameter objects. Setting Formula runs Parse, which uses GetFirstFn to
 * locate the call, FindPars to bound its parentheses and SplitParams to cut its arguments.
 * Positional arguments are taken first, then option calls such as PsiShift or PsiTruncate are
 * mapped to control parameters. Reading Formula goes through NewFormula, which has the generator
 * rebuild the call part of the pattern and then produce the text. Text around the call is kept in
 * _left and _right, so changing the distribution keeps the rest of the formula.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RiskSolver.Utils;

using RiskSolver.RSE;

namespace RiskSolver
{
    internal class FormulaParser
    {
        /// <summary>
        /// Separator written after every item when the pattern is rebuilt; Parse strips the last
        /// two characters before closing the call, so this must stay two characters long.
        /// </summary>
        private const string P_DELIM_SP = ", ";
        /// <summary>
        /// SplitParams splits only on this character, and only when it is outside quotes, braces
        /// and nested parentheses.
        /// </summary>
        private const char P_DELIM = ',';
        private const char S_QUOTE = '\'';
        private const char D_QUOTE = '"';
        private const char O_PAR = '(';
        private const char C_PAR = ')';
        private const char O_CBRA = '{';
        private const char C_CBRA = '}';
        private const char E_SIGN = '=';

        /// <summary>
        /// _d and _dp cache the generator's current distribution and its properties; the
        /// constructor sets them and every DistChanged from the generator replaces them, and Parse
        /// reads NumParams and ControlParamNames from them.
        /// </summary>
        private Distribution _d;
        private DistributionProperty _dp;
        private string _formula;
        /// <summary>
        /// Formula with the call's arguments replaced by placeholders, including the _left and
        /// _right text; null means nothing is parsed, and NewFormula then returns an empty string.
        /// </summary>
        private string _pattern;
        /// <summary>
        /// _left is the text before the distribution call with any leading '=' removed; _right is
        /// the text after its closing parenthesis.
        /// </summary>
        private string _left;
        private string _right;
        private bool _parsed;
        public event DistChangedHandler DistChanged;

        /// <summary>
        /// Function names, parameter lists, default patterns and value fixing all come from this
        /// generator; the parser only drives it and keeps the surrounding text.
        /// </summary>
        private FormulaGenerator _fg= new FormulaGenerator();
        /// <summary>
        /// Subscribes before caching, so every later distribution change in the generator keeps _d
        /// and _dp in step.
        /// </summary>
        public FormulaParser()
        {
            _fg.DistChanged += _fg_DistChanged;
            _d = _fg.Distribution;
            _dp = _fg.DistributionProperty;
        }

        private void _fg_DistChanged(object sender, DistChangedEventArgs args)
        {
            // The cache is updated before re-raising, so listeners of this parser already see the
            // new distribution.
            _d = args.Dist;
            _dp = args.DistProp;
            OnDistChanged(args);
        }

        /// <summary>
        /// Assigning Formula runs the whole parse; on failure the parser falls back to the empty
        /// state set by Init.
        /// </summary>
        public FormulaParser(string formula): this()
        {
            Formula = formula;
        }

        public string Formula
        {
            // Returns text rebuilt from _pattern through NewFormula, not the string that was
            // assigned; reading it can also rewrite _pattern, _left and _right.
            get
            {
                return NewFormula;
            }
            set
            {
                {
                    _formula = value;
                    // If no known distribution call is found, or its parentheses cannot be
                    // bounded, Init clears every field and DistType becomes None.
                    _parsed = Parse();
                    if (!_parsed)
                        Init();
                }
            }
        }

        public Distribution_Type DistType
        {
            get
            {
                return _fg.DistType;
            }
            set
            {
                // Keeps _left and _right and puts the new type's default pattern between them; a
                // null _left or _right adds nothing in the concatenation, and Parsed becomes true
                // even if no formula was ever set.
                _fg.DistType = value;
                _formula = _fg.Formula(_pattern = _left + _fg.DefaultPattern + _right);
                _parsed = true;
            }
        }

        public Distribution Distribution
        {
            get
            {
                return _fg.Distribution;
            }
            set
            {
                // Works like the DistType setter, but the middle part comes from the generator's
                // current Pattern() instead of the type's default pattern.
                _fg.Distribution = value;
                _formula = _fg.Formula(_pattern = _left + _fg.Pattern() + _right);
                _parsed = true;
            }
        }

        public DistributionProperty DistributionProperty
        {
            get
            {
                return _fg.DistributionProperty;
            }
        }

        private string NewFormula
        {
            get
            {
                // Finds the call in the stored pattern again, splits the pattern into left text,
                // call and right text, and lets the generator rebuild the call through
                // Pattern(mid) before producing the final formula.
                int funcPos;
                int start = 0;
                int end = 0;
                string mid = null;

                if (_pattern == null)
                    return "";

                // Only the position is used here; when no call is found, funcPos is the pattern
                // length plus one.
                GetFirstFn(_pattern, out funcPos);
                if (_fg.FindPars(_pattern, funcPos, out start, out end))
                {
                    if (funcPos > 0)
                        _left = _pattern.Substring(0, funcPos);
                    else
                        _left = string.Empty;
                    // start is the index just after '(' and end the length of the argument text,
                    // so start + end is the ')'. Example: a call at index 2 with '(' at 11 gives
                    // start 12; with 6 argument characters ')' is at 18, _right starts at 19, and
                    // mid covers 12 - 2 + 6 + 1 = 17 characters, indexes 2 to 18.
                    _right = _pattern.Substring(start + end + 1);
                    mid = _pattern.Substring(funcPos, start - funcPos + end + 1);
                    mid = _fg.Pattern(mid);
                    _pattern = _left + mid + _right;
                }
                return _fg.Formula(_pattern);
            }
        }
        public bool Parsed
        {
            get
            {
                return _parsed;
            }
        }
        public ParamInfo this[string paramName]
        {
            get
            {
                return _fg.ParamDict[paramName];
            }
        }
        public ParamInfo this[int index]
        {
            get
            {
                return _fg.ParamList[index];
            }
        }

        /// <summary>
        /// Treats all control parameters of one option function as a unit: if any of them differs
        /// from its default, every one is marked dirty, otherwise every one is cleared. Example: a
        /// truncate pair with only the second value changed marks both dirty.
        /// </summary>
        public void TouchParams(string func)
        {
            var l = _fg.ParamList;
            int num = l.Count;
            bool dirty = false;
            ParamInfo pi;
            for(int i=0; i < num; i++)
            {
                pi = l[i];
                if(pi.IsControlParam && pi.Function == func && pi.Value != pi.DefValue)
                {
                    dirty = true;
                    break;
                }
            }
            for (int i = 0; i < num; i++)
            {
                pi = l[i];
                if (pi.IsControlParam && pi.Function == func)
                {
                    pi.Dirty = dirty;
                }
            }
        }
        //
        // Init() is called to return to the original state if Parse() fails
        //
        private void Init()
        {
            // Clears _pattern too, so Parsed reports false and NewFormula returns an empty string.
            _fg.DistType = Distribution_Type.None;
            _formula = null;
            _pattern = null;
            _left = null;
            _right = null;
            _parsed = false;
        }

        //
        // First find a function call string for one of the built-in distributions.
        // (arbitrary strings are not recognized)
        //
        // After parsing the function call, make sure the number of params passed
        // does not contradict with
        //    the number of parameters for the particular distribution.
        //
        // In case the number of parameters of the call is smaller than expected,
        // fill in the blanks with default values.
        //
        // In case the number of the parameters of the call is larger than expected,
        // assume that only the first several parameters are meaninful.
        //
        // Then, substitute the original parameter list with placeholders
        // for an easier comparison with other pretty much alike strings.
        //
        private bool Parse()
        {
            int funcPos, i;
            string val, func;
            int k = 0;
            int numFixed;   //number of params assumed fixed for this distribution type
            ParamInfo tmpPI;
            bool known;
            var list = new List<string>();
            int startPos, endPos;
            StringBuilder strBuild = new StringBuilder();
            Distribution_Type disType;

            // Only the first recognized call is parsed; any text before it goes to _left and any
            // text after it to _right.
            disType = GetFirstFn(_formula, out funcPos);
            if (disType != Distribution_Type.None)
            {
                // The type is set before anything is read from _dp and _d, because numFixed and
                // the control parameter names below must belong to this distribution.
                _fg.DistType = disType;
                // strBuild starts with the text before the call, so the pattern also holds _left;
                // the check on strBuild[0] is reached only when that text is not empty.
                if (funcPos > 0)
                {
                    strBuild.Append(_formula.Substring(0, funcPos));
                    if (strBuild[0] == E_SIGN)      //Formula starts with '='
                        strBuild.Remove(0, 1);
                    _left = strBuild.ToString();
                }
                else
                    _left = string.Empty;
                // numFixed is how many leading positional parameters this distribution takes;
                // these always come before any option call in the rebuilt pattern.
                numFixed = _dp.NumParams;
                int numSpecial = _d.NumControlParams;
                // On success startPos is the index just after '(' and endPos the length of the
                // argument text, as the Substring calls below assume.
                if (!_fg.FindPars(_formula, funcPos, out startPos, out endPos))
                {
                    return false;
                }
                strBuild.Append(_fg.Function);
                strBuild.Append(O_PAR);
                list = SplitParams(_formula.Substring(startPos, endPos));

                // k counts the positional placeholders already written; it never goes past
                // numFixed.
                int listLength = list.Count;
                //Fix param values
                for (i = 0; i < listLength; i++)
                {
                    // IsFuncParam replaces val with the inner text of a recognized option call. An
                    // argument is treated as an option only if it is a recognized option or all
                    // positional slots are filled, so an unknown call such as a nested function
                    // fills the next positional slot. Example: with numFixed 2 and "1,
                    // PsiShift(5)", 1 takes placeholder 0 and the shift first pads placeholder 1.
                    val = list[i];

                    //Fixed params are filled in before
                    //the params that use attributes
                    if (IsFuncParam(ref val, out func, out known)
                        && (known || k >= numFixed))
                    {
                        // Options are written only after all positional placeholders, so missing
                        // positional ones are emitted here without their values being set.
                        while(k < numFixed)
                        {
                            strBuild.Append(_fg.ParamList[k].PlaceHolder);
                            strBuild.Append(P_DELIM_SP);
                            k++;
                        }

                        // Each recognized option is mapped to its control parameter the first time
                        // it appears; a repeat of the same option is copied through unchanged.
                        switch (func)
                        {
                            //Special handling for "wide" attributes
                            case "PsiShift":
                                // PsiShift uses the control parameter ControlParamNames[0]; its
                                // inner text becomes the value and FixParam is then called on it.
                                if (!_fg.ParamDict[_dp.ControlParamNames[0]].Used)
                                {
                                    tmpPI = _fg.ParamDict[_dp.ControlParamNames[0]];
                                    strBuild.Append(func);
                                    strBuild.Append(O_PAR);
                                    strBuild.Append(tmpPI.PlaceHolder);
                                    strBuild.Append(C_PAR);
                                    strBuild.Append(P_DELIM_SP);
                                    tmpPI.Used = true;
                                    tmpPI.Value = val;
                                    _fg.FixParam(tmpPI.Name);
                                }
                                else
                                {
                                    strBuild.Append(list[i]);
                                    strBuild.Append(P_DELIM_SP);
                                }
                                break;

                            case "PsiTruncate":
                                {
                                    // PsiTruncate fills ControlParamNames[1] and [2] from its two
                                    // arguments; a missing argument leaves that value null.
                                    // Example: "0, 10" gives s1 "0" and s2 "10".
                                    var tmpList = SplitParams(val);
                                    string s1 = tmpList.Count > 0 ? tmpList[0] : null;
                                    string s2 = tmpList.Count > 1 ? tmpList[1] : null;
                                    if (!_fg.ParamDict[_dp.ControlParamNames[1]].Used)
                                    {
                                        tmpPI = _fg.ParamDict[_dp.ControlParamNames[1]];
                                        strBuild.Append(func);
                                        strBuild.Append(O_PAR);
                                        strBuild.Append(tmpPI.PlaceHolder);
                                        strBuild.Append(P_DELIM_SP);
                                        tmpPI.Used = true;
                                        tmpPI.Value = s1;
                                        _fg.FixParam(tmpPI.Name);

                                        tmpPI = _fg.ParamDict[_dp.ControlParamNames[2]];
                                        strBuild.Append(tmpPI.PlaceHolder);
                                        strBuild.Append(C_PAR);
                                        strBuild.Append(P_DELIM_SP);
                                        tmpPI.Used = true;
                                        tmpPI.Value = s2;
                                        _fg.FixParam(tmpPI.Name);
                                        // Both truncate values are now set, so the dirty flags are
                                        // worked out for the pair together.
                                        TouchParams("PsiTruncate");
                                    }
                                    else
                                    {
                                        strBuild.Append(list[i]);
                                        strBuild.Append(P_DELIM_SP);
                                    }
                                }
                                break;
                            case "PsiCensor":
                                {
                                    // PsiCensor fills ControlParamNames[4] and [5] in the same way
                                    // as PsiTruncate.
                                    var tmpList = SplitParams(val);
                                    string s1 = tmpList.Count > 0 ? tmpList[0] : null;
                                    string s2 = tmpList.Count > 1 ? tmpList[1] : null;
                                    if (!_fg.ParamDict[_dp.ControlParamNames[4]].Used)
                                    {
                                        tmpPI = _fg.ParamDict[_dp.ControlParamNames[4]];
                                        strBuild.Append(func);
                                        strBuild.Append(O_PAR);
                                        strBuild.Append(tmpPI.PlaceHolder);
                                        strBuild.Append(P_DELIM_SP);
                                        tmpPI.Used = true;
                                        tmpPI.Value = s1;
                                        _fg.FixParam(tmpPI.Name);

                                        tmpPI = _fg.ParamDict[_dp.ControlParamNames[5]];
                                        strBuild.Append(tmpPI.PlaceHolder);
                                        strBuild.Append(C_PAR);
                                        strBuild.Append(P_DELIM_SP);
                                        tmpPI.Used = true;
                                        tmpPI.Value = s2;
                                        _fg.FixParam(tmpPI.Name);
                                        TouchParams("PsiCensor");
                                    }
                                    else
                                    {
                                        strBuild.Append(list[i]);
                                        strBuild.Append(P_DELIM_SP);
                                    }
                                }
                                break;

                            case "PsiName":
                                // Name, seed, lock and base-case options use fixed dictionary keys
                                // instead of ControlParamNames; their value has surrounding double
                                // quotes trimmed and is not passed to FixParam.
                                if (!_fg.ParamDict["name"].Used)
                                {
                                    tmpPI = _fg.ParamDict["name"];
                                    strBuild.Append(func);
                                    strBuild.Append(O_PAR);
                                    strBuild.Append(tmpPI.PlaceHolder);
                                    strBuild.Append(C_PAR);
                                    strBuild.Append(P_DELIM_SP);
                                    tmpPI.Used = true;
                                    tmpPI.Value = val.Trim(D_QUOTE);
                                }
                                else
                                {
                                    strBuild.Append(list[i]);
                                    strBuild.Append(P_DELIM_SP);
                                }
                                break;
                            case "PsiSeed":
                                if (!_fg.ParamDict["Seed"].Used)
                                {
                                    tmpPI = _fg.ParamDict["Seed"];
                                    strBuild.Append(func);
                                    strBuild.Append(O_PAR);
                                    strBuild.Append(tmpPI.PlaceHolder);
                                    strBuild.Append(C_PAR);
                                    strBuild.Append(P_DELIM_SP);
                                    tmpPI.Used = true;
                                    tmpPI.Value = val.Trim(D_QUOTE);
                                }
                                else
                                {
                                    strBuild.Append(list[i]);
                                    strBuild.Append(P_DELIM_SP);
                                }
                                break;
                            case "PsiLock":
                                if (!_fg.ParamDict["Lock"].Used)
                                {
                                    tmpPI = _fg.ParamDict["Lock"];
                                    strBuild.Append(func);
                                    strBuild.Append(O_PAR);
                                    strBuild.Append(tmpPI.PlaceHolder);
                                    strBuild.Append(C_PAR);
                                    strBuild.Append(P_DELIM_SP);
                                    tmpPI.Used = true;
                                    tmpPI.Value = val.Trim(D_QUOTE);
                                }
                                else
                                {
                                    strBuild.Append(list[i]);
                                    strBuild.Append(P_DELIM_SP);
                                }
                                break;
                            case "PsiBaseCase":
                                if (!_fg.ParamDict["BaseCase Value"].Used)
                                {
                                    tmpPI = _fg.ParamDict["BaseCase Value"];
                                    strBuild.Append(func);
                                    strBuild.Append(O_PAR);
                                    strBuild.Append(tmpPI.PlaceHolder);
                                    strBuild.Append(C_PAR);
                                    strBuild.Append(P_DELIM_SP);
                                    tmpPI.Used = true;
                                    tmpPI.Value = val.Trim(D_QUOTE);
                                }
                                else
                                {
                                    strBuild.Append(list[i]);
                                    strBuild.Append(P_DELIM_SP);
                                }
                                break;

                            //General case
                            default:
                                // Any other function, possible here only once all positional slots
                                // are filled, is kept exactly as written.
                                strBuild.Append(list[i]);
                                strBuild.Append(P_DELIM_SP);
                                break;
                        }
                    }
                    else if (k < numFixed) //leading, positional attributes
                    {
                        // Positional argument k: the pattern gets its placeholder, and the text
                        // goes through the generator's FixValue before it is stored as the value.
                        tmpPI = _fg.ParamList[k];
                        strBuild.Append(tmpPI.PlaceHolder);
                        strBuild.Append(P_DELIM_SP);
                        tmpPI.Value = _fg.FixValue(k, val);
                        k++;
                    }
                }
                //Param list shorter than expected, fill rest with default val
                for (; k < numFixed; k++)
                {
                    // Missing trailing positional arguments still get placeholders, so the pattern
                    // always lists all numFixed of them.
                    strBuild.Append(_fg.ParamList[k].PlaceHolder);
                    strBuild.Append(P_DELIM_SP);
                }
                // Removes the separator written after the last item before closing the call.
                strBuild.Length -= 2;
                strBuild.Append(C_PAR);
                // Text after the closing parenthesis is added to the pattern and also kept as
                // _right.
                if (startPos + endPos + 1 < _formula.Length)
                {
                    strBuild.Append(_formula.Substring(startPos + endPos + 1));
                    _right = _formula.Substring(startPos + endPos + 1);
                }
                else
                    _right = string.Empty;
                _pattern = strBuild.ToString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits an argument list at commas that are outside quotes, braces and parentheses,
        /// trimming each piece. Example: "1, {2,3}, F(4,5)" gives "1", "{2,3}" and "F(4,5)". An
        /// empty argument between two commas becomes an empty string, nothing is added after a
        /// trailing comma, and empty input gives an empty list.
        /// </summary>
        private List<string> SplitParams(string list)
        {
            var res = new List<string>();
            int len = list.Length;
            int i = 0;
            int wordStart = -1, wordLength = 0;
            int braceDepth = 0;
            // Depth at which the outermost '{' opened, so only its matching '}' ends the
            // brace-quoted state.
            int lastBrace = -1;
            char c, quoteType = '\0';
            bool quoted = false;
            string word;

            for (; i < len; i++)
            {
                c = list[i];
                if (wordStart < 0)
                    wordStart = i;
                switch (c)
                {
                    // Inside braces quoteType is '{', so quote characters there never end the
                    // quoted state; only the matching '}' does.
                    case D_QUOTE:
                    case S_QUOTE:
                        if (quoted)
                            quoted = (c != quoteType); //end the quote only if quote types match
                        else
                        {
                            quoted = true;
                            quoteType = c;
                        }
                        wordLength++;
                        break;
                    case O_CBRA:
                        quoted = true;
                        quoteType = c;
                        if (lastBrace < 0)
                            lastBrace = braceDepth;
                        braceDepth++;
                        wordLength++;
                        break;
                    case C_CBRA:
                        braceDepth--;
                        if (braceDepth == lastBrace)
                        {
                            quoted = false;
                            lastBrace = -1;
                        }
                        wordLength++;
                        break;
                    // Parentheses count toward depth only outside quotes and braces, so a ')'
                    // inside a string does not end nesting.
                    case O_PAR:
                        if (!quoted)
                            braceDepth++;
                        wordLength++;
                        break;
                    case C_PAR:
                        if (!quoted)
                            braceDepth--;
                        wordLength++;
                        break;
                    case P_DELIM:
                        if (!quoted && braceDepth <= 0)
                        {
                            word = list.Substring(wordStart, wordLength).Trim();
                            res.Add(word);
                            wordStart = -1;
                            wordLength = 0;

                        }
                        else
                            wordLength++;
                        break;
                    default:
                        wordLength++;
                        break;
                }
            }
            if (wordLength > 0)
            {
                word = list.Substring(wordStart, wordLength).Trim();
                res.Add(word);
            }
            return res;
        }

        /// <summary>
        /// Tries each known function name in FuncList order and returns the type of the first one
        /// that occurs, with funcPos set to where it starts. This is the first match in list order,
        /// not always the leftmost call. A null formula gives None and funcPos -1; no match gives
        /// None and funcPos set to the formula length plus one.
        /// </summary>
        private Distribution_Type GetFirstFn(string formula, out int funcPos)
        {
            funcPos = -1;
            if (formula == null)
                return Distribution_Type.None;

            int funcLength = formula.Length + 1;
            int i;
            string fn;
            Distribution_Type res = Distribution_Type.None;
            int length1 = 0;
            int length2 = 0;

            for (int n = 0; n < _fg.DictDFT.Count; n++)
            {
                fn = _fg.FuncList[n];
                length1 = fn.Length;
                // Searching for the name followed by '(' means a name matches only as a whole
                // call, so a shorter name never matches inside a longer one.
                if ((i = formula.IndexOf(fn + O_PAR)) >= 0)
                {
                    if (i < funcLength
                        || (i == funcLength && length1 > length2)) //Extra check to handle e.g. Lognormal2 vs Lognormal
                    {
                        funcLength = i;
                        res = _fg.DictDFT[fn];
                        length2 = length1;
                        break;
                    }
                }
            }

            funcPos = funcLength;
            return res;
        }

        /// <summary>
        /// Checks whether an argument is a function call: the scan stops at the first '(' and every
        /// character before it must be a letter or whitespace, so "PsiShift(5)" counts but "A1(2)"
        /// does not. For option functions in PropFuncList, known is set and val becomes the text
        /// inside the parentheses, so "PsiShift(5)" becomes "5".
        /// </summary>
        private bool IsFuncParam(ref string val, out string func, out bool known)
        {
            bool isFn = false;
            int valLength = val.Length;
            char c;
            int i = 0;

            func = null;
            known = false;
            for (; i < valLength; i++)
            {
                c = val[i];
                if (c == O_PAR)
                {
                    isFn = true;
                    break;
                }
                else if (!char.IsLetter(c) && !char.IsWhiteSpace(c))
                    return false;
            }
            if (isFn)
            {
                func = val.Substring(0, i).Trim();
                known = _fg.PropFuncList.Contains(func);
                int start, len;
                if (known && _fg.FindPars(val, func.Length, out start, out len))
                {
                    val = val.Substring(start, len);
                }
            }
            return isFn;
        }

        public void UpdateDomainBounds()
        {
            _fg.UpdateDomainBounds();
        }

        /// <summary>
        /// After the generator applies the shift, the dirty flags of the truncate, censor and
        /// base-case groups are worked out again so they match the updated values.
        /// </summary>
        public void FixParamsD(double shift)
        {
            _fg.FixParamsD(shift);
            TouchParams("PsiTruncate");
            TouchParams("PsiCensor");
            TouchParams("PsiBaseCase");
        }

        public void UpdateParamsBounds()
        {
            _fg.UpdateParamsBounds();
        }
        /// <summary>
        /// Re-raises the generator's change with this parser as the sender.
        /// </summary>
        private void OnDistChanged(DistChangedEventArgs args)
        {
            if (DistChanged != null)
                DistChanged(this, args);
        }

        internal delegate void DistChangedHandler(object sender, DistChangedEventArgs args);
    }
}
