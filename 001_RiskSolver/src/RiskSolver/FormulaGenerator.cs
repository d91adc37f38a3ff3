/*
 * Turns a distribution type and its parameter values into spreadsheet formula text, and keeps
 * those values checked. FormulaGenerator fills its name maps once when it is constructed. Each
 * time DistType or Distribution is set, it rebuilds one ordered list of ParamInfo entries,
 * mirrored in a name-keyed dictionary, and fires DistChanged before those entries exist. Callers
 * then edit entries, check them with ValidateParam, correct them with FixParam or FixValue, build
 * a template with Pattern and fill it with Formula. Each ParamInfo remembers its starting text,
 * and a control entry whose text still matches it is left out of the template or removed from it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

using RiskSolver;
using RiskSolver.RSE;
using RiskSolver.UI;

namespace RiskSolver
{
    using System.Linq;
    using System.Management;

    using Microsoft.Office.Interop.Excel;

    internal partial class ModelParams : TeldazoForm
    {
    }

    /// <summary>
    /// Owns the current Distribution unless one was handed in through the Distribution setter, and
    /// always owns its DistributionProperty. _extDist records which case holds, so the type switch
    /// and the finalizer dispose only what this class created.
    /// </summary>
    internal class FormulaGenerator
    {
        /// <summary>
        /// Separator between arguments. DefaultPattern and Pattern both rely on its length of two
        /// when they trim or remove a delimiter.
        /// </summary>
        const string P_DELIM_SP = ", ";
        const char O_PAR = '(';
        const char C_PAR = ')';
        const char S_QUOTE = '\'';
        const char D_QUOTE = '"';
        Distribution _d;
        DistributionProperty _dp;
        bool _extDist;
        /// <summary>
        /// Name of the current function, taken from _dictDTF; null while the type is Unknown.
        /// </summary>
        string _func;
        Distribution_Type _dt;
        /// <summary>
        /// Raised by SetType and SetDistribution after the distribution objects are set up but
        /// before the entry list is rebuilt, so handlers see an empty ParamList.
        /// </summary>
        public event DistChangedHandler DistChanged;

        /// <summary>
        /// Runs from the constructor after the field initializers below, so the maps and lists
        /// already exist. For each type it reads the names through the shared _dp. The main name is
        /// mapped both ways and the alternate name only to the type, so DictDTF always gives the
        /// main name. Any exception, such as a type the property object rejects or a name already
        /// added, skips the rest of that type.
        /// </summary>
        void FillMaps()
        {
            Distribution_Type[] vals = (Distribution_Type[])Enum.GetValues(typeof(Distribution_Type));

            _dp = new DistributionProperty();

            for (int i = 0; i < vals.Length; i++)
            {
                // skip unknown distribution
                if (vals[i] == Distribution_Type.Unknown)
                {
                    continue;
                }

                try
                {
                    _dp.DistType = vals[i];
                    _dictDFT.Add(_dp.FcnName, vals[i]);
                    _dictDTF.Add(vals[i], _dp.FcnName);
                    _lstFunc.Add(_dp.FcnName);
                    if (_dp.AltFcnName != "")
                    {
                        _dictDFT.Add(_dp.AltFcnName, vals[i]);
                        _lstFunc.Add(_dp.AltFcnName);
                    }
                }
                catch // skip unsupported types
                {
                }
            }

            // These wrapper names are the Function values of the control entries, which Pattern
            // opens and closes around placeholders.
            _lstPFunc.AddRange(new string[] { PSI_NAME, PSI_SHIFT, PSI_TRUNCATE, PSI_SEED, PSI_CENSOR, PSI_BASECASE, PSI_LOCK });
        }

        /// <summary>
        /// Single ordered list of entries: distribution parameters first, then shift, truncation
        /// lower and upper, seed, censor lower and upper, base case, lock and name. The integer
        /// indexes in ValidateParam, FixParam and FixValue, and the wrapping order in Pattern, all
        /// follow this order.
        /// </summary>
        List<ParamInfo> _params = new List<ParamInfo>();
        /// <summary>
        /// Same entries keyed by Name; Add throws ArgumentException on a duplicate name.
        /// </summary>
        Dictionary<string, ParamInfo> _paramsD = new Dictionary<string, ParamInfo>();
        Dictionary<string, Distribution_Type> _dictDFT = new Dictionary<string, Distribution_Type>();
        Dictionary<Distribution_Type, string> _dictDTF = new Dictionary<Distribution_Type, string>();
        List<string> _lstFunc = new List<string>();
        List<string> _lstPFunc = new List<string>();
        /// <summary>
        /// Range used to check truncation and censor values, set by UpdateDomainBounds; NaN until a
        /// type with parameters has been set.
        /// </summary>
        double _domainLB = double.NaN;
        double _domainUB = double.NaN;
        
        /// <summary>
        /// Only fills the maps; the entry list stays empty and Function stays null until DistType
        /// or Distribution is set.
        /// </summary>
        public FormulaGenerator() { FillMaps(); }
        
        public string Function { get { return _func; } }

        /// <summary>
        /// Fills a template from Pattern by replacing each placeholder with the entry's current
        /// text, in list order. Only the name entry is wrapped in double quotes, so a name of Base
        /// becomes "Base" while numbers stay bare. A null Value replaces its placeholder with
        /// nothing, and a null name becomes an empty quoted string.
        /// </summary>
        public string Formula(string pattern)
        {
            string ret = pattern;
            foreach (ParamInfo p in _params)
            {
                string val;

                if (p.Name == PSI_NAME_KEY)
                {
                    val = D_QUOTE + p.Value + D_QUOTE;
                }
                else
                {
                    val = p.Value;
                }

                ret = ret.Replace(p.PlaceHolder, val);
            }
            return ret;
        }

        /// <summary>
        /// Builds the bare call with one placeholder per distribution parameter. With parameters A
        /// and B it yields F(@#&lt;A&gt;@#, @#&lt;B&gt;@#): each placeholder is followed by a
        /// separator, and the last two characters are trimmed before the closing parenthesis.
        /// Returns an empty string while the type is Unknown.
        /// </summary>
        public string DefaultPattern
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (_dt != Distribution_Type.Unknown)
                {
                    sb.Append(_func);
                    sb.Append(O_PAR);

                    foreach (ParamInfo p in _params)
                    {
                        if (p.IsControlParam == false)
                        {
                            sb.Append(p.PlaceHolder);
                            sb.Append(P_DELIM_SP);
                        }
                    }
                    sb.Length -= 2;
                    sb.Append(C_PAR);
                }
                return sb.ToString();
            }
        }

        public string Pattern()
        {
            return Pattern(DefaultPattern);
        }

        /// <summary>
        /// Adds or removes the control-entry wrapper calls inside the outer call of the given
        /// template. The final closing parenthesis is cut first, wrappers are appended or stripped
        /// in list order, and the parenthesis is restored at the end. Returns null while the type
        /// is Unknown.
        /// </summary>
        public string Pattern(string pattern)
        {
            if (_dt == Distribution_Type.Unknown)
            {
                return null;
            }
            
            StringBuilder sb = new StringBuilder(pattern);
            string s;
            string func = null;

            // Assumes the template ends with the outer closing parenthesis, as DefaultPattern
            // output does.
            sb.Length -= 1;

            int count = _params.Count;
            for (int i = 0; i < count; i++)
            {
                ParamInfo p = _params[i] as ParamInfo;

                // A changed control entry whose placeholder is not yet present is appended.
                // Tracing F(@#<A>@#) with a changed shift gives F(@#<A>@#, PsiShift(@#<S>@#)),
                // where S is the shift entry's name. A second entry of the same wrapper, like the
                // truncation upper bound after the lower, lands inside the call that is still
                // open.
                if (p.IsControlParam == true && p.Dirty == true)
                {
                    s = sb.ToString();

                    if (s.IndexOf(p.PlaceHolder) < 0)
                    {
                        int wix = s.IndexOf(p.Function);
                        int ws;
                        int wl;

                        // A wrapper already present in the given template takes the placeholder
                        // inside its argument list, keeping list order.
                        if (wix >= 0 && func != p.Function && FindPars(s, wix, out ws, out wl))
                        {
                            if (i > 0 && _params[i - 1].Function == p.Function)
                            {
                                sb.Insert(ws + wl, P_DELIM_SP + p.PlaceHolder);
                            }
                            else
                            {
                                sb.Insert(ws, p.PlaceHolder + P_DELIM_SP);
                            }
                            continue;
                        }
                        // A different wrapper is still open, so it is closed before the next one
                        // starts; this keeps wrappers as siblings, as in PsiShift(...),
                        // PsiSeed(...).
                        if (func != null && func != p.Function)
                        {
                            sb.Append(C_PAR);
                        }
                        sb.Append(P_DELIM_SP);
                        if (s.IndexOf(p.Function) < 0)
                        {
                            sb.Append(p.Function);
                            sb.Append(O_PAR);
                            func = p.Function;
                        }
                        sb.Append(p.PlaceHolder);
                    }
                }
                else if (p.IsControlParam == true && p.Function != null)
                {
                    // find target function and parameter range
                    s = sb.ToString();

                    int fix = s.IndexOf(p.Function);
                    int start;
                    int len;
                    int dl = P_DELIM_SP.Length;

                    // FindPars reports the argument list after the wrapper name; a wrapper it
                    // cannot parse, or one that another changed entry still uses, is left in place.
                    if (fix >= 0 && !_params.Any(q => q != p && q.Function == p.Function && q.Dirty) && FindPars(s, fix, out start, out len))
                    {
                        // Without dropping the separator, removing the call from F(x, PsiShift(s))
                        // would leave F(x, ) behind.
                        if (fix - dl > 0 && s.Substring(fix - dl, dl) == P_DELIM_SP) fix -= 2;    // remove previous ', '
                        // Tracing the text F(x, P(s)) with the last parenthesis already cut: P is
                        // at 5 and moves back to 3, and FindPars gives start 7 and length 1. That
                        // removes 7 - 3 + 1 + 1 = 6 characters, which is ", P(s)", leaving F(x for
                        // the final parenthesis.
                        sb.Remove(fix, start - fix + len + 1);   // remove target function and parameters
                    }
                }
            }
            // Closes the last wrapper opened in this call, then the outer call.
            if (func != null)
            {
                sb.Append(C_PAR);
            }
            sb.Append(C_PAR);
            return sb.ToString();
        }

        /// <summary>
        /// Placeholder template in which ## is replaced by an entry name, so the name Lock gives
        /// @#&lt;Lock&gt;@#.
        /// </summary>
        const string PH_PTRN = "@#<##>@#";

        internal const string PSI_NAME = "PsiName";
        internal const string PSI_NAME_KEY = "name";

        internal const string PSI_LOCK = "PsiLock";
        internal const string PSI_LOCK_KEY = "Lock";

        internal const string PSI_SEED = "PsiSeed";
        internal const string PSI_SEED_KEY = "Seed";

        internal const string PSI_SHIFT = "PsiShift";
        /// <summary>
        /// Indexes into ControlParams and ControlParamNames. The truncation lower bound is at
        /// PSI_TRUNCATE_IX and the upper bound at the next index; the censor bounds are read at
        /// PSI_TRUNCATE_IX + 3 and + 4.
        /// </summary>
        internal const int PSI_SHIFT_IX = 0;

        internal const string PSI_TRUNCATE = "PsiTruncate";
        internal const int PSI_TRUNCATE_IX = 1;

        internal const string PSI_CENSOR = "PsiCensor";

        internal const string PSI_BASECASE = "PsiBaseCase";
        internal const string PSI_BASECASE_KEY = "BaseCase Value";

        /// <summary>
        /// Builds one entry whose starting text, val, also becomes its DefValue. Distribution
        /// parameters take their name, symbol, limits and type from the property arrays at pIx.
        /// Control parameters take only their name from ControlParamNames and get infinite limits
        /// and no type. The placeholder embeds the name, so names must differ for Formula to
        /// address each entry.
        /// </summary>
        ParamInfo CreateParam(DistributionProperty dp, string val, bool ctrlParam, int pIx, string func)
        {
            string name;
            string symbol = null;
            string placeHolder;

            name = ctrlParam ? dp.ControlParamNames[pIx] : dp.ParamNames[pIx];
            placeHolder = PH_PTRN.Replace("##", name);

            if (! ctrlParam)
            {
                symbol = dp.ParamSymbols[pIx];
            }

            return new ParamInfo(name, val, ctrlParam ? Double.NegativeInfinity : dp.ParamLower[pIx], ctrlParam ? Double.PositiveInfinity : dp.ParamUpper[pIx],
                symbol, func, placeHolder, ctrlParam ? DistParam_Type.None : dp.ParamTypes[pIx], ctrlParam);
        }

        public Dictionary<string, ParamInfo> ParamDict { get { return _paramsD; } }
        public List<ParamInfo> ParamList { get { return _params; } }

        /// <summary>
        /// Setting the type rebuilds every entry from a distribution of that type.
        /// </summary>
        public Distribution_Type DistType { get { return _dt; } set { SetType(value); } }

        /// <summary>
        /// Setting this adopts the given object and rebuilds the entries with its current values.
        /// </summary>
        public Distribution Distribution { get { return _d; } set { SetDistribution(value); } }

        public DistributionProperty DistributionProperty { get { return _dp; } }

        public Dictionary<string, Distribution_Type> DictDFT { get { return _dictDFT; } }
        public Dictionary<Distribution_Type, string> DictDTF { get { return _dictDTF; } }
        public List<string> FuncList { get { return _lstFunc; } }
        public List<string> PropFuncList { get { return _lstPFunc; } }

#pragma warning disable CA1506 // Avoid excessive class coupling
        /// <summary>
        /// Starts a fresh entry list for the type. The Unknown case falls back to empty objects and
        /// leaves the list empty. Otherwise the owned distribution is reused, or a new one is made
        /// when the current one came from outside, so the caller's object is not changed. Each
        /// entry's starting text is the distribution's current value, so no entry starts dirty.
        /// </summary>
        private void SetType(Distribution_Type dt)
        {
            _params.Clear();
            _paramsD.Clear();

            _dt = dt;

            if (dt == Distribution_Type.Unknown)
            {
                // An adopted distribution belongs to the caller and is not disposed here.
                if (!_extDist && _d != null)
                {
                    _d.Dispose();
                }
                if (_dp != null)
                {
                    _dp.Dispose();
                    _dp = null;
                }
                _d = new Distribution();
                _extDist = false;
                _dp = new DistributionProperty();
                _func = null;

                OnDistChanged(new DistChangedEventArgs(_d, _dp));
                return;
            }

            if (_d == null || _extDist == true)
            {
                _d = new Distribution();
            }

            if (_dp == null)
            {
                _dp = new DistributionProperty();
            }

            // From here on the distribution belongs to this class.
            _extDist = false;

            _d.DistType = dt;
            _dp.DistType = dt;

            OnDistChanged(new DistChangedEventArgs(_d, _dp));


            // The Dictionary indexer throws KeyNotFoundException for a type that FillMaps skipped.
            _func = _dictDTF[dt];

            int num = _dp.NumParams;
            int numC = _d.NumControlParams;
            string func = _dp.FcnName;

            UpdateDomainBounds(); // must be done before param creation

            for (int i = 0; i < num; i++)
            {
                // The "r" round-trip format keeps the full double, so parsing the text back gives
                // the same value.
                ParamInfo pi = CreateParam(_dp, _d.Params[i].ToString("r"), false, i, func);

                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
            }

            // shift
            ParamInfo piX = CreateParam(_dp, _d.ControlParams[0].ToString("r"), true, 0, PSI_SHIFT);
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);

            // TRUNCATE(name, lower, upper)
            piX = CreateParam(_dp, _d.ControlParams[1].ToString("r"), true, 1, PSI_TRUNCATE);
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);
            piX = CreateParam(_dp, _d.ControlParams[2].ToString("r"), true, 2, PSI_TRUNCATE);
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);

            // SEED(seed)
            piX = new ParamInfo(PSI_SEED_KEY, "0", Double.NegativeInfinity, Double.PositiveInfinity, null, PSI_SEED, PH_PTRN.Replace("##", PSI_SEED_KEY), DistParam_Type.None, true);
            // The seed entry is not read from ControlParams; it always starts as "0" under the
            // fixed key Seed.
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);

            // CENSOR(Name, lower, upper)
            piX = CreateParam(_dp, _d.ControlParams[4].ToString("r"), true, 4, PSI_CENSOR);
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);
            piX = CreateParam(_dp, _d.ControlParams[5].ToString("r"), true, 5, PSI_CENSOR);
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);

            // BaseCase(name, value)
            piX = CreateParam(_dp, _d.ControlParams[6].ToString("r"), true, 6, PSI_BASECASE);
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);

            // Lock(lock)
            piX = new ParamInfo(PSI_LOCK_KEY, null, Double.NegativeInfinity, Double.PositiveInfinity, null, PSI_LOCK, PH_PTRN.Replace("##", PSI_LOCK_KEY), DistParam_Type.None, true);
            // Lock and name start as null, so any text later set on them, even an empty string,
            // differs from the default and marks them dirty.
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);

            // PsiName(name)
            piX = new ParamInfo(PSI_NAME_KEY, null, Double.NegativeInfinity, Double.PositiveInfinity, null, PSI_NAME, PH_PTRN.Replace("##", PSI_NAME_KEY), DistParam_Type.None, true);
            _params.Add(piX);
            _paramsD.Add(piX.Name, piX);
        }
        /// <summary>
        /// Adopts a caller's distribution and rebuilds the entries so that each DefValue is the
        /// default for the type while Value holds the adopted value. As a result, only control
        /// settings that differ from the defaults are dirty, and every distribution parameter is
        /// dirty because setting its Value always marks it. Name, lock and seed text is carried
        /// over from the previous entries.
        /// </summary>
        private void SetDistribution(RiskSolver.RSE.Distribution d)
        {
            ParamInfo pi;

            string name = null;
            string locked = null;
            string seed = null;

            // save the true values since the arguments are getting cleared
            if (_paramsD.TryGetValue(PSI_NAME_KEY, out pi))
            {
                name = pi.Value;
            }

            if (_paramsD.TryGetValue(PSI_LOCK_KEY, out pi))
            {
                locked = pi.Value;
            }

            if (_paramsD.TryGetValue(PSI_SEED_KEY, out pi))
            {
                seed = pi.Value;
            }

            _params.Clear();
            _paramsD.Clear();

            if (_d != null && !_extDist && _d != d)
            {
                _d.Dispose();
                _d = null;
            }
            _d = d;
            // Marks the object as the caller's, so a later SetType replaces it rather than
            // changing it, and the finalizer leaves it alone.
            _extDist = true;
            _dt = d.DistType;

            if (_dt == Distribution_Type.Unknown)
            {
                if (_dp != null)
                {
                    _dp.Dispose();
                    _dp = null;
                }
                _dp = new DistributionProperty();

                OnDistChanged(new DistChangedEventArgs(_d, _dp));

                _func = null;
                return;

            }

            // A throwaway distribution of the same type supplies the default values used as each
            // entry's DefValue; the using block disposes it.
            using (Distribution _dTrue = new Distribution())
            {
                _dTrue.DistType = _d.DistType;   // clears the control parameter and maybe the parameters

                if (_dp == null)
                {
                    _dp = new DistributionProperty();
                }

                _dp.DistType = _dt;

                OnDistChanged(new DistChangedEventArgs(_d, _dp));

                _func = _dictDTF[_dt];

                int num = _dp.NumParams;
                int numC = _d.NumControlParams;
                string func = _dp.FcnName;

                UpdateDomainBounds();

                for (int i = 0; i < num; i++)
                {
                    pi = CreateParam(_dp, _dTrue.Params[i].ToString("r"), false, i, func);
                    _params.Add(pi);
                    _paramsD.Add(pi.Name, pi);
                    pi.Value = _d.Params[i].ToString("r");
                }

                // shift
                pi = CreateParam(_dp, _dTrue.ControlParams[0].ToString("r"), true, 0, PSI_SHIFT);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                pi.Value = _d.ControlParams[0].ToString("r");

                // TRUNCATE(name, lower, upper)
                pi = CreateParam(_dp, _dTrue.ControlParams[1].ToString("r"), true, 1, PSI_TRUNCATE);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                pi.Value = _d.ControlParams[1].ToString("r");

                pi = CreateParam(_dp, _dTrue.ControlParams[2].ToString("r"), true, 2, PSI_TRUNCATE);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                pi.Value = _d.ControlParams[2].ToString("r");

                // SEED(seed)
                pi = new ParamInfo(PSI_SEED_KEY, "0", Double.NegativeInfinity, Double.PositiveInfinity, null, PSI_SEED, PH_PTRN.Replace("##", PSI_SEED_KEY), DistParam_Type.None, true);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                // Restores the carried-over seed; with no previous entry it stays "0" and clean.
                if (seed != null)
                {
                    pi.Value = seed;
                }

                // CENSOR(Name, lower, upper)
                pi = CreateParam(_dp, _dTrue.ControlParams[4].ToString("r"), true, 4, PSI_CENSOR);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                pi.Value = _d.ControlParams[4].ToString("r");

                pi = CreateParam(_dp, _dTrue.ControlParams[5].ToString("r"), true, 5, PSI_CENSOR);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                pi.Value = _d.ControlParams[5].ToString("r");

                // BaseCase(name, value)
                pi = CreateParam(_dp, _dTrue.ControlParams[6].ToString("r"), true, 6, PSI_BASECASE);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                pi.Value = _d.ControlParams[6].ToString("r");

                // Lock(lock)
                pi = new ParamInfo(PSI_LOCK_KEY, null, Double.NegativeInfinity, Double.PositiveInfinity, null, PSI_LOCK, PH_PTRN.Replace("##", PSI_LOCK_KEY), DistParam_Type.None, true);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                if (locked != null)
                {
                    pi.Value = locked;
                }

                // PsiName(name)
                pi = new ParamInfo(PSI_NAME_KEY, null, Double.NegativeInfinity, Double.PositiveInfinity, null, PSI_NAME, PH_PTRN.Replace("##", PSI_NAME_KEY), DistParam_Type.None, true);
                _params.Add(pi);
                _paramsD.Add(pi.Name, pi);
                if (name != null)
                {
                    pi.Value = name;
                }
            }
        }
#pragma warning restore CA1506 // Avoid excessive class coupling
        /// <summary>
        /// Sets the range used for truncation and censor checks. When the arguments are valid, an
        /// infinite bound is replaced by CDFInv at 0.0005 for the lower end or 0.9995 for the upper
        /// end; finite bounds are used as they are. For a distribution bounded below at 0 and
        /// unbounded above, the range becomes 0 to CDFInv(0.9995).
        /// </summary>
        public void UpdateDomainBounds()
        {
            if (Double.IsInfinity(_d.LowerBound) && _d.ArgsValid)
            {
                _domainLB = _d.CDFInv(0.0005);
            }
            else
            {
                _domainLB = _d.LowerBound;
            }
            if (Double.IsInfinity(_d.UpperBound) && _d.ArgsValid)
            {
                _domainUB = _d.CDFInv(0.9995);
            }
            else
            {
                _domainUB = _d.UpperBound;
            }

            // Swapping keeps the lower end at most the upper end; a NaN end fails the comparison
            // and is handled next.
            if (_domainLB > _domainUB)
            {
                double _temp = _domainLB;
                _domainLB = _domainUB;
                _domainUB = _temp;
            }

            // A NaN end falls back to -1 or 1, so the range is never NaN; an infinite bound with
            // invalid arguments stays infinite.
            if (Double.IsNaN(_domainLB))
            {
                _domainLB = -1.0;
            }

            if (Double.IsNaN(_domainUB))
            {
                _domainUB = 1.0;
            }
        }
        /// <summary>
        /// Copies the current limits from the property object onto the distribution parameter
        /// entries, found by name. The entries must already exist for the current type, or the
        /// lookup throws KeyNotFoundException.
        /// </summary>
        internal void UpdateParamsBounds()
        {
            int num = _dp.NumParams;

            for (int i = 0; i < num; i++)
            {
                ParamInfo pi = _paramsD[_dp.ParamNames[i]];

                pi.LoBound = _dp.ParamLower[i];
                pi.HiBound = _dp.ParamUpper[i];
            }
        }
        /// <summary>
        /// An index past the end returns false; a negative index reaches the list indexer, which
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public bool ValidateParam(int index, string newVal)
        {

            if (index > _params.Count - 1)
            {
                return false;
            }
            else
            {
                ParamInfo pi = _params[index];
                return ValidateP(pi, newVal);
            }
        }

        /// <summary>
        /// An unknown name returns false rather than throwing.
        /// </summary>
        public bool ValidateParam(string name, string newVal)
        {

            ParamInfo pi;

            if (_paramsD.TryGetValue(name, out pi))
            {
                return ValidateP(pi, newVal);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks proposed text against the entry's rule without storing it. The text is parsed
        /// with the current culture, and text that does not parse is checked as 0, because TryParse
        /// sets its result to 0 on failure. Name, lock, seed and base case accept any text.
        /// </summary>
        bool ValidateP(ParamInfo pi, string newVal)
        {
            bool ret = false;

            double val = double.NaN;
            double val1 = double.NaN;

            double.TryParse(newVal, out val);

            string func = pi.Function;
            string name = pi.Name;

            if (pi.IsControlParam == false)
            {
                if (val == double.NaN || val < pi.LoBound || val > pi.HiBound)
                {
                    ret = false;
                }
                else
                {
                    ret = true;
                }
            }
            else
            {
                if (func == PSI_NAME)
                {
                    ret = true;
                }
                else if (func == PSI_LOCK)
                {
                    ret = true;
                }
                else if (func == PSI_SEED)
                {
                    ret = true;
                }
                else if (func == PSI_SHIFT)
                {
                    if (val == double.NaN)
                    {
                        ret = false;

                    }
                    else
                    {
                        ret = true;
                    }

                }
                else if (func == PSI_TRUNCATE)
                {
                    // A truncation lower bound must lie in the domain range and below the stored
                    // upper bound. With a range of 0 to 10 and upper text 8, a lower bound of 5
                    // passes, while 9 and 12 fail. The stored text is parsed as well, so upper
                    // text that does not parse is compared as 0.
                    if (name == _dp.ControlParamNames[PSI_TRUNCATE_IX])
                    {
                        val1 = Double.PositiveInfinity;
                        double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 1]].Value, out val1);
                        ret = (val >= _domainLB && val <= _domainUB && val < val1);
                    }
                    else
                    {
                        // The upper bound mirrors this: it must lie in the range and above the
                        // stored lower bound.
                        val1 = Double.NegativeInfinity;
                        double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX]].Value, out val1);
                        ret = (val >= _domainLB && val <= _domainUB && val > val1);
                    }
                }
                else if (func == PSI_BASECASE)
                {
                    ret = true;
                }
                else if (func == PSI_CENSOR)
                {
                    if (name == _dp.ControlParamNames[PSI_TRUNCATE_IX + 3])
                    {
                        val1 = Double.PositiveInfinity;
                        double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 4]].Value, out val1);
                        ret = (val >= _domainLB && val <= _domainUB && val < val1);
                    }
                    else
                    {
                        val1 = Double.NegativeInfinity;
                        double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 3]].Value, out val1);
                        ret = (val >= _domainLB && val <= _domainUB && val > val1);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same index rule as ValidateParam: an index past the end does nothing, and a negative one
        /// throws.
        /// </summary>
        public void FixParam(int index)
        {

            if (index > _params.Count - 1)
            {
                return;
            }
            else
            {
                ParamInfo pi = _params[index];
                FixP(pi);
            }
        }

        public void FixParam(string name)
        {

            ParamInfo pi;

            if (_paramsD.TryGetValue(name, out pi))
            {
                FixP(pi);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Corrects an entry's stored Value in place. A distribution parameter outside its limits
        /// goes back to its DefValue; text that does not parse counts as 0 and is reset only if 0
        /// is outside the limits. Name, lock, seed and base case are never changed.
        /// </summary>
        void FixP(ParamInfo pi)
        {
            double val = double.NaN;
            double val1 = double.NaN;

            string func = pi.Function;
            string name = pi.Name;

            double.TryParse(pi.Value, out val);

            if (!pi.IsControlParam)
            {
                if (val == double.NaN || val < pi.LoBound || val > pi.HiBound)
                {
                    pi.Value = pi.DefValue;
                    if (pi.Value == null)
                    {
                        (pi.HiBound - pi.LoBound).ToString("r");
                    }
                }
            }
            else
            {
                if (func == PSI_NAME)
                {
                    return;
                }
                else if (func == PSI_LOCK)
                {
                    return;
                }
                if (func == PSI_SEED)
                {
                    return;
                }
                else if (func == PSI_SHIFT)
                {
                    if (val == double.NaN)
                    {
                        pi.Value = "0.0";
                    }

                }
                else if (func == PSI_TRUNCATE)
                {
                    if (name == _dp.ControlParamNames[PSI_TRUNCATE_IX])
                    {
                        val1 = Double.PositiveInfinity;
                        double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 1]].Value, out val1);
                        // A lower bound at or below -1e30 is stored as negative infinity, so -1e31
                        // becomes the current culture's text for Double.NegativeInfinity; other
                        // values are kept.
                        if (val <= -1e30)
                        {
                            pi.Value = Double.NegativeInfinity.ToString();
                            return;
                        }
                    }
                    else if (name == _dp.ControlParamNames[PSI_TRUNCATE_IX + 1])
                    {
                        val1 = Double.NegativeInfinity;
                        double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX]].Value, out val1);
                        // An upper bound at or above 1e30 becomes positive infinity in the same
                        // way.
                        if (val >= 1e30)
                        {
                            pi.Value = Double.PositiveInfinity.ToString();
                            return;
                        }
                    }
                }
                else if (func == PSI_BASECASE)
                {
                    return;
                }
                else if (func == PSI_CENSOR)
                {
                    // Censor bounds follow the truncation rule, using the censor names at
                    // PSI_TRUNCATE_IX + 3 and + 4.
                    if (name == _dp.ControlParamNames[PSI_TRUNCATE_IX + 3])
                    {
                        val1 = Double.PositiveInfinity;
                        double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 4]].Value, out val1);
                        if (val <= -1e30)
                        {
                            pi.Value = Double.NegativeInfinity.ToString();
                            return;
                        }
                    }
                    else if (name == _dp.ControlParamNames[PSI_TRUNCATE_IX + 4])
                    {
                        val1 = Double.NegativeInfinity;
                        double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 3]].Value, out val1);
                        if (val >= 1e30)
                        {
                            pi.Value = Double.PositiveInfinity.ToString();
                            return;
                        }
                    }
                }
            }
        }

        void FixPD(ParamInfo pi, double shift)
        {
            double val = double.NaN;

            string func = pi.Function;
            string name = pi.Name;

            if (func == PSI_TRUNCATE)
            {
                if (pi.Value == pi.DefValue)
                {
                    return;
                }

                double.TryParse(pi.Value, out val);
            }
        }
        /// <summary>
        /// Passes every entry in list order to FixPD with the same shift. FixPD only looks at
        /// truncation entries and returns early when their text still equals DefValue.
        /// </summary>
        public void FixParamsD(double shift)
        {
            for (int _index = 0; _index < _params.Count; _index++)
            {
                FixPD(_params[_index], shift);
            }
        }

        /// <summary>
        /// Returns a corrected copy of the proposed text for the entry at pIndex and leaves the
        /// entry unchanged; returns null when the index is past the end. Distribution parameters
        /// are clamped to their limits, so with limits of 0 and infinity the text -2 comes back as
        /// 0 in "r" format. Name, lock, seed and base case text comes back as given.
        /// </summary>
        public string FixValue(int pIndex, string newVal)
        {
            if (pIndex > _params.Count - 1)
            {
                return null;
            }
            else
            {
                ParamInfo targetP = _params[pIndex];
                double val = double.NaN;
                double val1 = double.NaN;
                string func = targetP.Function;
                string name = targetP.Name;
                string ret = newVal;

                double.TryParse(newVal, out val);

                if (!targetP.IsControlParam)
                {
                    if (val == double.NaN)
                    {
                        ret = ((targetP.HiBound - targetP.LoBound) / 2).ToString("r");
                    }
                    else if (val < targetP.LoBound)
                    {
                        ret = targetP.LoBound.ToString("r");
                    }
                    else if (val > targetP.HiBound)
                    {
                        ret = targetP.HiBound.ToString("r");
                    }
                }
                else if (func != PSI_NAME && func != PSI_LOCK && func != PSI_SEED)
                {
                    if (func == PSI_SHIFT)
                    {
                        if (val == double.NaN)
                        {
                            ret = "0.0";
                        }

                    }
                    else if (func == PSI_TRUNCATE)
                    {
                        // A truncation or censor value that fails the same check as in ValidateP
                        // is replaced by the matching end of the domain range. With a range of 0 to
                        // 10 and lower text 2, a proposed upper bound of 15 comes back as 10.
                        if (name == _dp.ControlParamNames[PSI_TRUNCATE_IX])
                        {
                            val1 = Double.PositiveInfinity;
                            double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 1]].Value, out val1);

                            if (!(val >= _domainLB && val <= _domainUB && val < val1))
                            {
                                ret = _domainLB.ToString("r");
                            }
                        }
                        else
                        {
                            val1 = Double.NegativeInfinity;
                            double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX]].Value, out val1);
                            if (!(val >= _domainLB && val <= _domainUB && val > val1))
                            {
                                ret = _domainUB.ToString("r");
                            }
                        }
                    }
                    else if (func == PSI_CENSOR)
                    {
                        if (name == _dp.ControlParamNames[PSI_TRUNCATE_IX + 3])
                        {
                            val1 = Double.PositiveInfinity;
                            double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 4]].Value, out val1);

                            if (!(val >= _domainLB && val <= _domainUB && val < val1))
                            {
                                ret = _domainLB.ToString("r");
                            }
                        }
                        else
                        {
                            val1 = Double.NegativeInfinity;
                            double.TryParse(_paramsD[_dp.ControlParamNames[PSI_TRUNCATE_IX + 3]].Value, out val1);
                            if (!(val >= _domainLB && val <= _domainUB && val > val1))
                            {
                                ret = _domainUB.ToString("r");
                            }
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Finds the argument list of the call whose name starts at start. It skips letters, digits
        /// and spaces, then requires an opening parenthesis with only whitespace before it, and
        /// counts nesting outside quotes until the matching close. On success pListStart is the
        /// first character after the opening parenthesis and pListLen runs up to the close: for
        /// F(a, (b)) from 0 they are 2 and 6, covering a, (b).
        /// </summary>
        public bool FindPars(string where, int start, out int pListStart, out int pListLen)
        {
            char ch;
            char inQuote = '\0';
            bool inQuotes = false;
            int ix = start;
            int len = where.Length;
            bool inPList = false;
            int level = 0;

            pListStart = -1;
            pListLen = 0;

            // skip over the function name
            for (; ix < len; ix++)
            {
                ch = where[ix];

                // A name containing other characters, such as an underscore or a dot, stops the
                // skip early, and the default case then returns false.
                if (!Char.IsLetterOrDigit(ch) && !Char.IsWhiteSpace(ch))
                {
                    break;
                }
            }

            for (; ix < len; ix++)
            {
                ch = where[ix];

                if (inPList && pListStart < 0) pListStart = ix;

                switch (ch)
                {
                    case O_PAR:
                        if (inQuotes == false)
                        {
                            if (inPList == false)
                            {
                                inPList = true;
                                pListStart = ix;
                            }

                            level++;
                        }
                        break;
                    // Parentheses inside quotes are ignored, and a quote closes only on the same
                    // kind of quote mark, so a double quote inside a single-quoted run stays
                    // quoted.
                    case D_QUOTE:
                    case S_QUOTE:
                        if (inQuotes == true)
                        {
                            inQuotes = ch != inQuote;
                        }
                        else
                        {
                            inQuotes = true;
                            inQuote = ch;
                        }
                        break;
                    case C_PAR:
                        // A closing parenthesis before any opening one means the text at start is
                        // not a call.
                        if (inPList == false)
                        {
                            return false;
                        }
                        else if (inQuotes == false)
                        {
                            level--;
                            if (level == 0)
                            {
                                // The length is measured from the opening parenthesis; both values
                                // then move inward by one so the parentheses themselves are
                                // excluded.
                                pListLen = ix - pListStart;

                                if (pListStart < len - 1) pListStart = pListStart + 1;
                                if (pListLen > 0) pListLen = pListLen - 1;
                                return true;
                            }
                        }
                        break;
                    default:
                        if (!inPList && !Char.IsWhiteSpace(ch)) return false; // break on anything but white space before the parameter list
                        break;
                }
            }

            // An unterminated list still succeeds and runs to the end of the text: F(a gives start
            // 2 and length 1.
            if (inPList)
            {
                pListLen = ix - pListStart;

                if (pListStart < len - 1) pListStart = pListStart + 1;
                if (pListLen > 0) pListLen = pListLen - 1;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Invokes the handlers synchronously on the calling thread; nothing is raised when there
        /// are no subscribers.
        /// </summary>
        void OnDistChanged(DistChangedEventArgs args)
        {
            if (DistChanged != null)
            {
                DistChanged(this, args);
            }
        }

        /// <summary>
        /// Disposes the distribution and property objects only when the distribution was created
        /// here; with an adopted distribution, both are left alone.
        /// </summary>
        ~FormulaGenerator()
        {
            if (!_extDist)
            {
                if (_d != null)
                {
                    _d.Dispose();
                    _d = null;
                }
                if (_dp != null)
                {
                    _dp.Dispose();
                    _dp = null;
                }
            }
        }

        internal delegate void DistChangedHandler(object sender, DistChangedEventArgs args);
    }

    /// <summary>
    /// Carries the distribution and property objects that are current at the change to DistChanged
    /// handlers.
    /// </summary>
    internal class DistChangedEventArgs : EventArgs
    {
        public readonly Distribution Dist;
        public readonly DistributionProperty DistProp;

        public DistChangedEventArgs(Distribution d, DistributionProperty dp)
        {
            Dist = d;
            DistProp = dp;
        }
    }

    /// <summary>
    /// One formula argument: its name, placeholder, limits and the wrapper function it belongs to,
    /// plus its current text and the text it started with.
    /// </summary>
    internal class ParamInfo
    {
        string _name;
        string _defVal;
        string _val;
        double _loBound;
        double _hiBound;
        string _symbol;
        string _func;
        string _placeHolder;
        DistParam_Type _type;
        bool _dirty;

        bool _isControlParam;

        bool _used;

        public object Data;
        public object Tag;

        public ParamInfo(string name, string val, double loBound, double hiBound, string symbol, string func, string placeHolder, DistParam_Type type, bool isControlParam)
        {
            _name = name;
            // The starting text becomes the default that Dirty is compared against for control
            // entries.
            _val = _defVal = val;
            _loBound = loBound;
            _hiBound = hiBound;
            _symbol = symbol;
            _func = func;
            _placeHolder = placeHolder;
            _type = type;
            _isControlParam = isControlParam;
        }

        public string Name { get { return _name; } }

        public string Value
        {
            get
            {
                return _val;
            }

            set
            {
                _val = value;

                // Control entries are dirty only while their text differs from the default,
                // compared as strings. Setting a shift from 0 to 5 and back to 0 makes it clean
                // again, and Pattern drops its wrapper, while "0.0" would still count as changed.
                // Distribution parameters become dirty on any assignment.
                if (_isControlParam) _dirty = _val != _defVal;
                else _dirty = true;
                // Any object cached in Data is dropped whenever Value is set.
                Data = null;
            }
        }

        public string DefValue { get { return _defVal; } }
        public string Symbol { get { return _symbol; } }
        /// <summary>
        /// Writable so that UpdateParamsBounds can refresh the limits after the entry exists.
        /// </summary>
        public double LoBound { get { return _loBound; } set { _loBound = value; } }
        public double HiBound { get { return _hiBound; } set { _hiBound = value; } }
        public DistParam_Type ParamType { get { return _type; } }
        public string Function { get { return _func; } }
        public string PlaceHolder { get { return _placeHolder; } }
        public bool Dirty { get { return _dirty; } set { _dirty = value; } }
        public bool IsControlParam { get { return _isControlParam; } set { _isControlParam = value; } }
        public bool Used { get { return _used; } set { _used = value; } }
    }

}
