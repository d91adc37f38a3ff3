// Stands in for the spreadsheet application's formula evaluation: numbers, text, TRUE/FALSE, error values,
// references and ranges (with sheet and workbook prefixes), defined names, array constants, the operators
// + - * / ^ & % = <> < > <= >=, a few worksheet functions, and the functions the add-in supplies (Application.UserFunction).
// Error values are the application's error numbers (Int32), as its object model gives them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ExcelStandIn
{
    internal static class Errors
    {
        internal const int Null = -2146826288, Div0 = -2146826281, Value = -2146826273, Ref = -2146826265, Name = -2146826259, Num = -2146826252, NA = -2146826246;

        internal static string Text(int code)
        {
            switch (code)
            {
                case Null: return "#NULL!";
                case Div0: return "#DIV/0!";
                case Value: return "#VALUE!";
                case Ref: return "#REF!";
                case Name: return "#NAME?";
                case Num: return "#NUM!";
                case NA: return "#N/A";
                default: return "#ERR" + code;
            }
        }

        internal static int? Parse(string s)
        {
            foreach (int c in new[] { Null, Div0, Value, Ref, Name, Num, NA })
                if (string.Compare(Text(c), s, true) == 0) return c;
            return null;
        }
    }

    /// <summary>The formula text cannot be read.</summary>
    internal class FormulaException : Exception { internal FormulaException(string m) : base(m) { } }

    /// <summary>An error value met while evaluating; it becomes the formula's value.</summary>
    internal class XlError : Exception { internal readonly int Code; internal XlError(int code) : base(Errors.Text(code)) { Code = code; } }

    internal class Ctx
    {
        internal Worksheet Sheet;
        internal Range Caller;
        internal Application App { get { return Sheet.Book.App; } }
    }

    internal abstract class Node { internal abstract object Eval(Ctx c); }

    internal class Const : Node { internal object V; internal Const(object v) { V = v; } internal override object Eval(Ctx c) { return V; } }

    internal class Blank : Node { internal override object Eval(Ctx c) { return Missing.Value; } }

    /// <summary>A reference or defined name, resolved when evaluated.</summary>
    internal class Ref : Node
    {
        internal string Text;
        internal Ref(string t) { Text = t; }
        internal override object Eval(Ctx c)
        {
            Range r = c.App.Resolve(Text, c.Sheet);
            if (r != null) return r;
            // A name that refers to a value or formula rather than a range.
            DefinedName n = c.Sheet.Book.FindName(Text, c.Sheet);
            if (n != null) return Formula.Parse(n.RefersTo).Eval(c);
            throw new XlError(Errors.Name);
        }
    }

    internal class ArrayConst : Node
    {
        internal List<List<Node>> Rows;
        internal override object Eval(Ctx c)
        {
            int nr = Rows.Count, nc = Rows.Max(r => r.Count);
            object[,] a = new object[nr, nc];
            for (int i = 0; i < nr; i++) for (int j = 0; j < Rows[i].Count; j++) a[i, j] = Rows[i][j].Eval(c);
            return a;
        }
    }

    internal class Unary : Node
    {
        internal char Op; internal Node X;
        internal override object Eval(Ctx c)
        {
            double v = Formula.Num(X.Eval(c));
            return Op == '-' ? -v : Op == '%' ? v / 100 : v;
        }
    }

    internal class Binary : Node
    {
        internal string Op; internal Node A, B;
        internal override object Eval(Ctx c)
        {
            object a = A.Eval(c), b = B.Eval(c);
            switch (Op)
            {
                case "&": return Formula.Str(a) + Formula.Str(b);
                case "+": return Formula.Num(a) + Formula.Num(b);
                case "-": return Formula.Num(a) - Formula.Num(b);
                case "*": return Formula.Num(a) * Formula.Num(b);
                case "/": { double d = Formula.Num(b); if (d == 0) throw new XlError(Errors.Div0); return Formula.Num(a) / d; }
                // Math.Pow(0, 0) gives 1, so 0^0 yields 1 here, while Excel gives #NUM! for it.
                case "^": { double r = Math.Pow(Formula.Num(a), Formula.Num(b)); if (double.IsNaN(r) || double.IsInfinity(r)) throw new XlError(Errors.Num); return r; }
            }
            int cmp = Formula.Compare(Formula.Scalar(a), Formula.Scalar(b));
            switch (Op)
            {
                case "=": return cmp == 0;
                case "<>": return cmp != 0;
                case "<": return cmp < 0;
                case ">": return cmp > 0;
                case "<=": return cmp <= 0;
                default: return cmp >= 0;
            }
        }
    }

    internal class Call : Node
    {
        internal string Name; internal List<Node> Args;
        internal override object Eval(Ctx c) { return Functions.Call(Name, Args, c); }
    }

    public class Formula
    {
        static readonly Dictionary<string, Node> Cache = new Dictionary<string, Node>();
        readonly Node _root;

        public Formula(string text) { _root = Parse(text); }

        /// <summary>The value: a Range for a reference, an error number for an error.</summary>
        internal object Evaluate(Worksheet sheet, Range caller) { return _root.EvalTop(new Ctx { Sheet = sheet, Caller = caller }); }

        internal static Node Parse(string text)
        {
            Node n;
            lock (Cache)
            {
                if (Cache.TryGetValue(text, out n)) return n;
            }
            string s = text.Trim();
            if (s.StartsWith("=")) s = s.Substring(1);
            Parser p = new Parser(s);
            n = p.Expression();
            p.End();
            lock (Cache) Cache[text] = n;
            return n;
        }

        // Conversions.

        /// <summary>A reference's value: its cell's for one cell, #VALUE! for several.</summary>
        internal static object Deref(Range r)
        {
            if (r.Areas0.Count != 1 || r.Areas0[0].Count != 1) return Errors.Value;
            return r.Sheet.ValueOf(r.Row, r.Column);
        }

        internal static object Scalar(object o)
        {
            Range r = o as Range;
            // A reference to several cells always raises #VALUE! here, while Excel applies
            // implicit intersection with the calling cell's row or column, or spills the result as
            // a dynamic array.
            if (r != null) { if (r.Areas0.Count != 1 || r.Areas0[0].Count != 1) throw new XlError(Errors.Value); o = r.Sheet.ValueOf(r.Row, r.Column); }
            object[,] a = o as object[,];
            if (a != null) o = a[0, 0];
            if (o is int) throw new XlError((int)o);
            if (o is Missing) o = null;
            return o;
        }

        internal static double Num(object o)
        {
            o = Scalar(o);
            if (o == null) return 0;
            if (o is double) return (double)o;
            if (o is bool) return (bool)o ? 1 : 0;
            double d;
            // Only text in invariant number form converts, so text such as "$5" or "50%" raises
            // #VALUE! here, while Excel reads currency, percentage, date and time text as numbers
            // in arithmetic.
            if (o is string && double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            if (o is IConvertible && !(o is string)) return Convert.ToDouble(o, CultureInfo.InvariantCulture);
            throw new XlError(Errors.Value);
        }

        internal static string Str(object o)
        {
            o = Scalar(o);
            if (o == null) return "";
            // Numbers become text with round-trip precision, so 0.1+0.2 joins as
            // 0.30000000000000004 here, while Excel converts with at most 15 significant digits
            // and gives 0.3.
            if (o is double) return ((double)o).ToString("R", CultureInfo.InvariantCulture);
            if (o is bool) return (bool)o ? "TRUE" : "FALSE";
            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        internal static bool Bool(object o)
        {
            o = Scalar(o);
            if (o is bool) return (bool)o;
            if (o is string)
            {
                if (string.Compare((string)o, "TRUE", true) == 0) return true;
                if (string.Compare((string)o, "FALSE", true) == 0) return false;
                throw new XlError(Errors.Value);
            }
            return Num(o) != 0;
        }

        /// <summary>Numbers before text before logical values; text without case.</summary>
        internal static int Compare(object a, object b)
        {
            if (a == null) a = b is string ? (object)"" : b is bool ? (object)false : 0.0;
            if (b == null) b = a is string ? (object)"" : a is bool ? (object)false : 0.0;
            int ka = a is bool ? 2 : a is string ? 1 : 0, kb = b is bool ? 2 : b is string ? 1 : 0;
            if (ka != kb) return ka.CompareTo(kb);
            if (ka == 1) return string.Compare((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
            if (ka == 2) return ((bool)a).CompareTo((bool)b);
            return Num(a).CompareTo(Num(b));
        }

        /// <summary>All the values in the arguments: cells of ranges, elements of arrays, the rest as given.</summary>
        internal static IEnumerable<object> Flatten(IEnumerable<object> args)
        {
            foreach (object o in args)
            {
                Range r = o as Range;
                object[,] a = o as object[,];
                if (r != null) { foreach (Range c in r.Cells) yield return c.Sheet.ValueOf(c.Row, c.Column); }
                else if (a != null) { foreach (object x in a) yield return x; }
                else yield return o;
            }
        }
    }

    internal static class NodeExt
    {
        /// <summary>Evaluates, turning error values met on the way into the formula's value.</summary>
        internal static object EvalTop(this Node n, Ctx c)
        {
            try { return n.Eval(c); }
            catch (XlError e) { return e.Code; }
        }
    }

    /// <summary>Reads formula text into nodes.</summary>
    internal class Parser
    {
        readonly string _s;
        int _i;
        internal Parser(string s) { _s = s; }

        char Peek { get { SkipWs(); return _i < _s.Length ? _s[_i] : '\0'; } }
        void SkipWs() { while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) _i++; }
        bool Eat(string t)
        {
            SkipWs();
            if (string.CompareOrdinal(_s, _i, t, 0, t.Length) == 0) { _i += t.Length; return true; }
            return false;
        }
        FormulaException Fail() { return new FormulaException("Cannot read the formula at position " + (_i + 1) + ": " + _s); }

        internal void End() { SkipWs(); if (_i < _s.Length) throw Fail(); }

        internal Node Expression() { return Comparison(); }

        Node Comparison()
        {
            Node a = Concat();
            while (true)
            {
                string op = Eat("<>") ? "<>" : Eat("<=") ? "<=" : Eat(">=") ? ">=" : Eat("=") ? "=" : Eat("<") ? "<" : Eat(">") ? ">" : null;
                if (op == null) return a;
                a = new Binary { Op = op, A = a, B = Concat() };
            }
        }

        Node Concat()
        {
            Node a = Additive();
            while (Eat("&")) a = new Binary { Op = "&", A = a, B = Additive() };
            return a;
        }

        Node Additive()
        {
            Node a = Term();
            while (true)
            {
                if (Eat("+")) a = new Binary { Op = "+", A = a, B = Term() };
                else if (Eat("-")) a = new Binary { Op = "-", A = a, B = Term() };
                else return a;
            }
        }

        Node Term()
        {
            Node a = Power();
            while (true)
            {
                if (Eat("*")) a = new Binary { Op = "*", A = a, B = Power() };
                else if (Eat("/")) a = new Binary { Op = "/", A = a, B = Power() };
                else return a;
            }
        }

        Node Power()
        {
            Node a = Prefix();
            while (Eat("^")) a = new Binary { Op = "^", A = a, B = Prefix() };
            return a;
        }

        Node Prefix()
        {
            if (Eat("-")) return new Unary { Op = '-', X = Prefix() };
            if (Eat("+")) return Prefix();
            Node x = Primary();
            while (Eat("%")) x = new Unary { Op = '%', X = x };
            return x;
        }

        static bool IdChar(char ch) { return char.IsLetterOrDigit(ch) || ch == '_' || ch == '.' || ch == '$' || ch == '\\'; }

        Node Primary()
        {
            char ch = Peek;
            if (ch == '(') { _i++; Node e = Expression(); if (!Eat(")")) throw Fail(); return e; }
            if (ch == '"')
            {
                StringBuilder sb = new StringBuilder();
                _i++;
                while (true)
                {
                    if (_i >= _s.Length) throw Fail();
                    if (_s[_i] == '"') { if (_i + 1 < _s.Length && _s[_i + 1] == '"') { sb.Append('"'); _i += 2; continue; } _i++; break; }
                    sb.Append(_s[_i++]);
                }
                return new Const(sb.ToString());
            }
            if (ch == '{') return ArrayConstant();
            if (ch == '#')
            {
                int st = _i++;
                while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || _s[_i] == '/')) _i++;
                if (_i < _s.Length && (_s[_i] == '!' || _s[_i] == '?')) _i++;
                int? code = Errors.Parse(_s.Substring(st, _i - st));
                if (code == null) throw Fail();
                return new Const(code.Value);
            }
            if (char.IsDigit(ch) || (ch == '.' && _i + 1 < _s.Length && char.IsDigit(_s[_i + 1])))
            {
                int st = _i;
                while (_i < _s.Length && (char.IsDigit(_s[_i]) || _s[_i] == '.')) _i++;
                if (_i < _s.Length && (_s[_i] == 'E' || _s[_i] == 'e') && _i + 1 < _s.Length && (char.IsDigit(_s[_i + 1]) || ((_s[_i + 1] == '+' || _s[_i + 1] == '-') && _i + 2 < _s.Length && char.IsDigit(_s[_i + 2]))))
                {
                    _i += 2;
                    while (_i < _s.Length && char.IsDigit(_s[_i])) _i++;
                }
                // A row range such as 1:3.
                if (_i < _s.Length && _s[_i] == ':' && _s.Substring(st, _i - st).All(char.IsDigit)) return Reference(st);
                return new Const(double.Parse(_s.Substring(st, _i - st), NumberStyles.Float, CultureInfo.InvariantCulture));
            }
            if (ch == '\'' || ch == '[' || IdChar(ch)) return Reference(_i);
            throw Fail();
        }

        /// <summary>A name, reference or function call starting at st: [Book]Sheet!A1:B2, 'My Sheet'!A1, Rate, SUM(...).</summary>
        Node Reference(int st)
        {
            _i = st;
            if (_s[_i] == '\'')
            {
                _i++;
                while (_i < _s.Length && !(_s[_i] == '\'' && (_i + 1 >= _s.Length || _s[_i + 1] != '\''))) _i += _s[_i] == '\'' ? 2 : 1;
                _i++;
                if (_i >= _s.Length || _s[_i] != '!') throw Fail();
            }
            else if (_s[_i] == '[')
            {
                while (_i < _s.Length && _s[_i] != ']') _i++;
                _i++;
            }
            while (_i < _s.Length && IdChar(_s[_i])) _i++;
            string name = _s.Substring(st, _i - st);
            if (_i < _s.Length && _s[_i] == '!')
            {
                _i++;
                while (_i < _s.Length && IdChar(_s[_i])) _i++;
            }
            else if (Peek == '(')
            {
                _i++;
                List<Node> args = new List<Node>();
                if (Peek == ')') { _i++; return new Call { Name = name, Args = args }; }
                while (true)
                {
                    char p = Peek;
                    args.Add(p == ',' || p == ')' ? new Blank() : Expression());
                    if (Eat(",")) continue;
                    if (Eat(")")) break;
                    throw Fail();
                }
                return new Call { Name = name, Args = args };
            }
            if (_i < _s.Length && _s[_i] == ':')
            {
                _i++;
                while (_i < _s.Length && IdChar(_s[_i])) _i++;
            }
            string text = _s.Substring(st, _i - st);
            if (string.Compare(text, "TRUE", true) == 0) return new Const(true);
            if (string.Compare(text, "FALSE", true) == 0) return new Const(false);
            if (text.Length == 0) throw Fail();
            return new Ref(text);
        }

        Node ArrayConstant()
        {
            _i++;
            ArrayConst a = new ArrayConst { Rows = new List<List<Node>> { new List<Node>() } };
            while (true)
            {
                a.Rows[a.Rows.Count - 1].Add(Prefix());
                if (Eat(",")) continue;
                if (Eat(";")) { a.Rows.Add(new List<Node>()); continue; }
                if (Eat("}")) return a;
                throw Fail();
            }
        }
    }

    /// <summary>The worksheet functions the evaluator has itself; any other goes to Application.UserFunction.</summary>
    internal static class Functions
    {
        static IEnumerable<double> Numbers(IEnumerable<object> args)
        {
            foreach (object o in Formula.Flatten(args))
            {
                if (o is int) throw new XlError((int)o);
                // Logical values count as 1 or 0 here whether they are typed as arguments or read
                // from referenced cells, while Excel's SUM, PRODUCT, AVERAGE, MIN and MAX skip
                // logical values found in ranges.
                if (o is double) yield return (double)o;
                else if (o is bool) yield return (bool)o ? 1 : 0;
            }
        }

        internal static object Call(string name, List<Node> argNodes, Ctx c)
        {
            string n = name.ToUpperInvariant();
            if (n == "IF")
            {
                if (argNodes.Count < 2) throw new XlError(Errors.Value);
                if (Formula.Bool(argNodes[0].Eval(c))) return argNodes[1].Eval(c);
                return argNodes.Count > 2 ? argNodes[2].Eval(c) : (object)false;
            }
            if (n == "IFERROR")
            {
                object v = argNodes[0].EvalTop(c);
                if (v is Range) v = Formula.Deref((Range)v);
                return v is int ? argNodes[1].Eval(c) : v;
            }
            List<object> args = argNodes.Select(a => a.Eval(c)).ToList();
            Func<int, double> num = i => Formula.Num(args[i]);
            switch (n)
            {
                case "SUM": return Numbers(args).Sum();
                case "PRODUCT": return Numbers(args).Aggregate(1.0, (x, y) => x * y);
                case "AVERAGE": { var l = Numbers(args).ToList(); if (l.Count == 0) throw new XlError(Errors.Div0); return l.Average(); }
                case "MIN": { var l = Numbers(args).ToList(); return l.Count == 0 ? 0.0 : l.Min(); }
                case "MAX": { var l = Numbers(args).ToList(); return l.Count == 0 ? 0.0 : l.Max(); }
                // Only doubles count here, so TRUE or "1" typed as an argument is not counted,
                // while Excel's COUNT counts logical values and numeric text given directly as
                // arguments.
                case "COUNT": return (double)Formula.Flatten(args).Count(o => o is double);
                // Each argument goes to Formula.Bool, so a multi-cell range raises #VALUE! here,
                // while Excel's AND and OR test every logical value or number in the range.
                case "AND": return args.All(a => Formula.Bool(a));
                case "OR": return args.Any(a => Formula.Bool(a));
                case "NOT": return !Formula.Bool(args[0]);
                case "ABS": return Math.Abs(num(0));
                case "SQRT": { double x = num(0); if (x < 0) throw new XlError(Errors.Num); return Math.Sqrt(x); }
                case "EXP": return Math.Exp(num(0));
                case "LN": { double x = num(0); if (x <= 0) throw new XlError(Errors.Num); return Math.Log(x); }
                case "LOG10": { double x = num(0); if (x <= 0) throw new XlError(Errors.Num); return Math.Log10(x); }
                case "POWER": return Math.Pow(num(0), num(1));
                case "INT": return Math.Floor(num(0));
                case "MOD": { double d = num(1); if (d == 0) throw new XlError(Errors.Div0); double x = num(0); return x - d * Math.Floor(x / d); }
                case "ROUND": return Math.Round(num(0) * Math.Pow(10, num(1)), MidpointRounding.AwayFromZero) / Math.Pow(10, num(1));
                case "NA": return Errors.NA;
            }
            Func<string, object[], Range, object> user = c.App.UserFunction;
            object r = null;
            if (user != null) r = user(name, args.ToArray(), c.Caller);
            if (r == null) throw new XlError(Errors.Name);
            return r;
        }
    }
}
