// Part of the stand-in for the native solver engine under 007_SolverPlatform: a small evaluator
// for the formulas of a RASON model (numbers, names, name[i] / name[r,c] with 1-based indexes,
// + - * / ^, parentheses, SUM, SUMPRODUCT, AVERAGE, MIN, MAX, ABS, SQRT, EXP, LN, and the
// distributions PsiNormal, PsiUniform and PsiTriangular). Arithmetic works cell by cell; a
// single value combines with every cell of the other side.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MathNet.Numerics.Distributions;

namespace SolverNative
{
	/// <summary>A block of values, rows by columns, stored row by row.</summary>
	internal sealed class Val
	{
		internal readonly double[] A;
		internal readonly int Rows, Cols;

		internal Val(double[] a, int nRows, int nCols) { A = a; Rows = nRows; Cols = nCols; }
		internal Val(double f) : this(new[] { f }, 1, 1) { }

		internal double Scalar(string strWhere)
		{
			if (A.Length != 1)
				throw new EngineException(44, strWhere + " needs a single value, not " + Rows + " x " + Cols + ".");
			return A[0];
		}
	}

	/// <summary>What a formula is evaluated against: names and, for Psi functions, how to draw.</summary>
	internal interface IEvalContext
	{
		Val Lookup(string strName);
		/// <summary>Null evaluates each distribution at its mean; otherwise it is sampled.</summary>
		System.Random Rng { get; }
	}

	internal sealed class Formula
	{
		internal readonly string Text;
		internal readonly HashSet<string> Names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		internal bool HasDistribution { get; private set; }
		readonly Func<IEvalContext, Val> m_fn;
		string m_strText;
		int m_nPos;

		internal Formula(string strText)
		{
			Text = strText ?? "";
			m_strText = Text.Trim();
			if (m_strText.StartsWith("="))
				m_strText = m_strText.Substring(1);
			m_nPos = 0;
			m_fn = ParseSum();
			Skip();
			if (m_nPos < m_strText.Length)
				throw Error("unexpected '" + m_strText[m_nPos] + "'");
		}

		internal Val Eval(IEvalContext ctx) { return m_fn(ctx); }

		EngineException Error(string strWhat)
		{
			return new EngineException(42, "Formula \"" + Text + "\": " + strWhat + " at position " + (m_nPos + 1) + ".");
		}

		void Skip() { while (m_nPos < m_strText.Length && char.IsWhiteSpace(m_strText[m_nPos])) m_nPos++; }

		bool Take(char ch)
		{
			Skip();
			if (m_nPos < m_strText.Length && m_strText[m_nPos] == ch) { m_nPos++; return true; }
			return false;
		}

		Func<IEvalContext, Val> ParseSum()
		{
			Func<IEvalContext, Val> left = ParseProduct();
			for (;;)
			{
				if (Take('+')) { var l = left; var r = ParseProduct(); left = c => Zip(l(c), r(c), (a, b) => a + b); }
				else if (Take('-')) { var l = left; var r = ParseProduct(); left = c => Zip(l(c), r(c), (a, b) => a - b); }
				else return left;
			}
		}

		Func<IEvalContext, Val> ParseProduct()
		{
			Func<IEvalContext, Val> left = ParseUnary();
			for (;;)
			{
				if (Take('*')) { var l = left; var r = ParseUnary(); left = c => Zip(l(c), r(c), (a, b) => a * b); }
				else if (Take('/')) { var l = left; var r = ParseUnary(); left = c => Zip(l(c), r(c), (a, b) => a / b); }
				else return left;
			}
		}

		Func<IEvalContext, Val> ParseUnary()
		{
			if (Take('-')) { var u = ParseUnary(); return c => Map(u(c), a => -a); }
			if (Take('+')) return ParseUnary();
			Func<IEvalContext, Val> b = ParsePostfix();
			if (Take('^')) { var e = ParseUnary(); return c => Zip(b(c), e(c), Math.Pow); }
			return b;
		}

		Func<IEvalContext, Val> ParsePostfix()
		{
			Func<IEvalContext, Val> prim = ParsePrimary();
			while (Take('['))
			{
				var arr = prim;
				var i1 = ParseSum();
				Func<IEvalContext, Val> i2 = Take(',') ? ParseSum() : null;
				if (!Take(']'))
					throw Error("']' expected");
				prim = c => Index(arr(c), i1(c), i2 != null ? i2(c) : null);
			}
			return prim;
		}

		Func<IEvalContext, Val> ParsePrimary()
		{
			Skip();
			if (m_nPos >= m_strText.Length)
				throw Error("a value is missing");
			char ch = m_strText[m_nPos];
			if (Take('('))
			{
				var inner = ParseSum();
				if (!Take(')'))
					throw Error("')' expected");
				return inner;
			}
			if (char.IsDigit(ch) || ch == '.')
			{
				int nStart = m_nPos;
				while (m_nPos < m_strText.Length && (char.IsDigit(m_strText[m_nPos]) || m_strText[m_nPos] == '.'))
					m_nPos++;
				if (m_nPos < m_strText.Length && (m_strText[m_nPos] == 'e' || m_strText[m_nPos] == 'E'))
				{
					m_nPos++;
					if (m_nPos < m_strText.Length && (m_strText[m_nPos] == '+' || m_strText[m_nPos] == '-'))
						m_nPos++;
					while (m_nPos < m_strText.Length && char.IsDigit(m_strText[m_nPos]))
						m_nPos++;
				}
				double f;
				if (!double.TryParse(m_strText.Substring(nStart, m_nPos - nStart), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
					throw Error("bad number");
				Val v = new Val(f);
				return c => v;
			}
			if (char.IsLetter(ch) || ch == '_')
			{
				int nStart = m_nPos;
				while (m_nPos < m_strText.Length && (char.IsLetterOrDigit(m_strText[m_nPos]) || m_strText[m_nPos] == '_'))
					m_nPos++;
				string strName = m_strText.Substring(nStart, m_nPos - nStart);
				if (Take('('))
				{
					var args = new List<Func<IEvalContext, Val>>();
					if (!Take(')'))
					{
						do args.Add(ParseSum()); while (Take(','));
						if (!Take(')'))
							throw Error("')' expected");
					}
					return Function(strName, args.ToArray());
				}
				Names.Add(strName);
				return c => c.Lookup(strName);
			}
			throw Error("unexpected '" + ch + "'");
		}

		Func<IEvalContext, Val> Function(string strName, Func<IEvalContext, Val>[] args)
		{
			switch (strName.ToUpperInvariant())
			{
				case "SUM": return c => new Val(All(c, args).Sum());
				case "AVERAGE": return c => new Val(All(c, args).Average());
				case "MIN": return c => new Val(All(c, args).Min());
				case "MAX": return c => new Val(All(c, args).Max());
				case "SUMPRODUCT":
					return c =>
					{
						Val[] vals = args.Select(a => a(c)).ToArray();
						if (vals.Any(v => v.A.Length != vals[0].A.Length))
							throw new EngineException(44, "SUMPRODUCT needs ranges of one size.");
						double f = 0;
						for (int i = 0; i < vals[0].A.Length; i++)
						{
							double p = 1;
							foreach (Val v in vals) p *= v.A[i];
							f += p;
						}
						return new Val(f);
					};
				case "ABS": return Unary(strName, args, Math.Abs);
				case "SQRT": return Unary(strName, args, Math.Sqrt);
				case "EXP": return Unary(strName, args, Math.Exp);
				case "LN": return Unary(strName, args, Math.Log);
				case "PSINORMAL": return Distribution(strName, args, 2, p => new Normal(p[0], p[1]));
				case "PSIUNIFORM": return Distribution(strName, args, 2, p => new ContinuousUniform(p[0], p[1]));
				case "PSITRIANGULAR": return Distribution(strName, args, 3, p => new Triangular(p[0], p[2], p[1]));
			}
			throw Error("unknown function " + strName);
		}

		Func<IEvalContext, Val> Unary(string strName, Func<IEvalContext, Val>[] args, Func<double, double> fn)
		{
			if (args.Length != 1)
				throw Error(strName + " takes one argument");
			return c => Map(args[0](c), fn);
		}

		Func<IEvalContext, Val> Distribution(string strName, Func<IEvalContext, Val>[] args, int nArgs,
			Func<double[], IContinuousDistribution> make)
		{
			if (args.Length != nArgs)
				throw Error(strName + " takes " + nArgs + " arguments");
			HasDistribution = true;
			return c =>
			{
				double[] p = args.Select(a => a(c).Scalar(strName)).ToArray();
				IContinuousDistribution dist;
				try { dist = make(p); }
				catch (ArgumentException) { throw new EngineException(39, strName + " has invalid parameters (" + string.Join(", ", p) + ")."); }
				if (c.Rng == null)
					return new Val(dist.Mean);
				dist.RandomSource = c.Rng;
				return new Val(dist.Sample());
			};
		}

		static IEnumerable<double> All(IEvalContext c, Func<IEvalContext, Val>[] args)
		{
			return args.SelectMany(a => a(c).A);
		}

		static Val Map(Val v, Func<double, double> fn)
		{
			return new Val(v.A.Select(fn).ToArray(), v.Rows, v.Cols);
		}

		static Val Zip(Val a, Val b, Func<double, double, double> fn)
		{
			if (a.A.Length == 1 && b.A.Length != 1)
				return new Val(b.A.Select(x => fn(a.A[0], x)).ToArray(), b.Rows, b.Cols);
			if (b.A.Length == 1)
				return new Val(a.A.Select(x => fn(x, b.A[0])).ToArray(), a.Rows, a.Cols);
			if (a.A.Length != b.A.Length)
				throw new EngineException(44, "Cannot combine " + a.Rows + " x " + a.Cols + " values with " + b.Rows + " x " + b.Cols + " values.");
			double[] r = new double[a.A.Length];
			for (int i = 0; i < r.Length; i++) r[i] = fn(a.A[i], b.A[i]);
			return new Val(r, a.Rows, a.Cols);
		}

		static Val Index(Val v, Val i1, Val i2)
		{
			int n1 = (int)i1.Scalar("An index");
			int nFlat = i2 == null ? n1 - 1 : (n1 - 1) * v.Cols + (int)i2.Scalar("An index") - 1;
			if (nFlat < 0 || nFlat >= v.A.Length || (i2 != null && (n1 > v.Rows || (int)i2.A[0] > v.Cols)))
				throw new EngineException(43, "Index out of range.");
			return new Val(v.A[nFlat]);
		}
	}
}
