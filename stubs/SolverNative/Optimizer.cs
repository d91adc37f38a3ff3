// Part of the stand-in for the native solver engine under 007_SolverPlatform: optimizes a model's
// decision variables. A model whose objective and constraints are linear in them (checked by
// evaluating the formulas) is solved by a two-phase simplex method with Bland's rule, which proves
// optimality, infeasibility or unboundedness. Any other model gets a compass (pattern) search with
// a penalty for violated constraints, which reports at best a feasible, unproven solution.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolverNative
{
	internal static class Optimizer
	{
		internal const int Optimal = 0, Iter_Limit = 3, Unbounded = 4, Infeasible = 5, Bounds_Conflict = 19, Feasible = 23;

		static List<ModelItem> Decisions(SolverModel mdl)
		{
			return mdl.Variables.Where(v => v.Type == Codes.Var_Decision).ToList();
		}

		static double[] Get(List<ModelItem> vars)
		{
			return vars.SelectMany(v => v.Final).ToArray();
		}

		static void Set(List<ModelItem> vars, double[] x)
		{
			int k = 0;
			foreach (ModelItem v in vars)
				for (int i = 0; i < v.Size; i++)
					v.Final[i] = x[k++];
		}

		/// <summary>The objective (0 when there is none) followed by every constraint cell, at x.</summary>
		static double[] Values(SolverModel mdl, List<ModelItem> vars, double[] x)
		{
			Set(vars, x);
			mdl.BeginPass(null);
			List<double> res = new List<double>();
			ModelItem obj = mdl.Functions.FirstOrDefault(f => f.Type == Codes.Fcn_Objective);
			res.Add(obj != null ? mdl.Lookup(obj.Name).A[0] : 0);
			foreach (ModelItem f in mdl.Functions.Where(f => f.Type == Codes.Fcn_Constraint))
				res.AddRange(mdl.Lookup(f.Name).A);
			return res.ToArray();
		}

		/// <summary>
		/// Linear means: the values at two scattered points match the ones predicted from unit
		/// steps around the starting point.
		/// </summary>
		internal static bool IsLinear(SolverModel mdl)
		{
			List<ModelItem> vars = Decisions(mdl);
			double[] x0 = Get(vars);
			try
			{
				double[][] coef;
				double[] g0;
				Linearize(mdl, vars, x0, out g0, out coef);
				System.Random rnd = new System.Random(7);
				for (int t = 0; t < 2; t++)
				{
					double[] x = x0.Select(f => f + (rnd.NextDouble() * 10 - 5) * (1 + Math.Abs(f))).ToArray();
					double[] g = Values(mdl, vars, x);
					for (int i = 0; i < g.Length; i++)
					{
						double fPredicted = g0[i] + Enumerable.Range(0, x.Length).Sum(j => coef[i][j] * (x[j] - x0[j]));
						if (double.IsNaN(g[i]) || Math.Abs(g[i] - fPredicted) > 1e-7 * (1 + Math.Abs(g[i])))
							return false;
					}
				}
				return true;
			}
			catch (EngineException) { return false; }
			finally { Set(vars, x0); }
		}

		static void Linearize(SolverModel mdl, List<ModelItem> vars, double[] x0, out double[] g0, out double[][] coef)
		{
			g0 = Values(mdl, vars, x0);
			coef = Enumerable.Range(0, g0.Length).Select(i => new double[x0.Length]).ToArray();
			for (int j = 0; j < x0.Length; j++)
			{
				double[] x = (double[])x0.Clone();
				x[j] += 1;
				double[] g = Values(mdl, vars, x);
				for (int i = 0; i < g.Length; i++)
					coef[i][j] = g[i] - g0[i];
			}
		}

		internal static void Run(SolverModel mdl)
		{
			List<ModelItem> vars = Decisions(mdl);
			mdl.BeginPass(null);
			foreach (ModelItem v in vars)
			{
				v.Lower = mdl.Bound(v.LowerSpec, v.Size, double.NegativeInfinity);
				v.Upper = mdl.Bound(v.UpperSpec, v.Size, double.PositiveInfinity);
			}
			double[] lo = vars.SelectMany(v => v.Lower).ToArray();
			double[] hi = vars.SelectMany(v => v.Upper).ToArray();
			if (Enumerable.Range(0, lo.Length).Any(j => lo[j] > hi[j]))
			{
				mdl.OptimizeStatus = Bounds_Conflict;
				mdl.OptimizeStatusText = "A variable's lower bound is above its upper bound.";
				mdl.EvaluateFunctions();
				return;
			}
			double[] x0 = Get(vars).Select((f, j) => Math.Min(Math.Max(f, lo[j]), hi[j])).ToArray();
			double fSense = mdl.SolverType == Codes.Solver_Maximize ? -1 : 1;
			List<ModelItem> cons = mdl.Functions.Where(f => f.Type == Codes.Fcn_Constraint).ToList();
			mdl.BeginPass(null);
			double[] clo = cons.SelectMany(f => mdl.Bound(f.LowerSpec, f.Size, double.NegativeInfinity)).ToArray();
			double[] chi = cons.SelectMany(f => mdl.Bound(f.UpperSpec, f.Size, double.PositiveInfinity)).ToArray();

			double[] x;
			int nStatus;
			if (Optimizer.IsLinear(mdl))
			{
				mdl.EngineName = "Simplex LP";
				double[] g0;
				double[][] coef;
				Linearize(mdl, vars, x0, out g0, out coef);
				nStatus = Simplex(x0, lo, hi, g0, coef, clo, chi, fSense, out x);
				mdl.OptimizeStatusText =
					nStatus == Optimal ? "Solver found an optimal solution. All constraints and optimality conditions are satisfied." :
					nStatus == Infeasible ? "Solver could not find a feasible solution." :
					nStatus == Unbounded ? "The objective can be improved without limit: the problem is unbounded." :
					"Solver stopped at its iteration limit.";
			}
			else
			{
				mdl.EngineName = "Pattern Search";
				bool bFeasible = PatternSearch(mdl, vars, x0, lo, hi, clo, chi, fSense, out x);
				nStatus = bFeasible ? Feasible : Infeasible;
				mdl.OptimizeStatusText = bFeasible
					? "Solver found a feasible solution by a local pattern search; it stopped when no smaller step improved the objective, so the solution is not proven optimal."
					: "Solver could not find a feasible solution by its local pattern search.";
			}
			Set(vars, x ?? x0);
			mdl.EvaluateFunctions();
			mdl.OptimizeStatus = nStatus;
		}

		// ------------------------------------------------------------ nonlinear

		static bool PatternSearch(SolverModel mdl, List<ModelItem> vars, double[] x0, double[] lo, double[] hi,
			double[] clo, double[] chi, double fSense, out double[] xBest)
		{
			Func<double[], double[]> merit = delegate(double[] x)
			{
				double[] g = Values(mdl, vars, x);
				double fViol = 0;
				for (int i = 1; i < g.Length; i++)
					fViol += Math.Max(0, clo[i - 1] - g[i]) + Math.Max(0, g[i] - chi[i - 1]);
				return new[] { fSense * g[0] + 1e6 * fViol, fViol };
			};
			xBest = (double[])x0.Clone();
			double[] best = merit(xBest);
			double fStep = Math.Max(1, 0.1 * xBest.Select(Math.Abs).DefaultIfEmpty(0).Max());
			int nEvals = 0;
			while (fStep > 1e-8 && nEvals < 200000)
			{
				bool bImproved = false;
				for (int j = 0; j < xBest.Length; j++)
					foreach (double d in new[] { fStep, -fStep })
					{
						double[] x = (double[])xBest.Clone();
						x[j] = Math.Min(Math.Max(x[j] + d, lo[j]), hi[j]);
						double[] m = merit(x);
						nEvals++;
						if (!double.IsNaN(m[0]) && m[0] < best[0] - 1e-12 * (1 + Math.Abs(best[0])))
						{
							xBest = x; best = m; bImproved = true;
							break;
						}
					}
				if (!bImproved)
					fStep /= 2;
			}
			return best[1] <= 1e-6;
		}

		// ------------------------------------------------------------ linear

		/// <summary>
		/// Minimizes fSense * objective. Each x[j] becomes lo + y, hi - y, or y1 - y2 with y &gt;= 0,
		/// a finite upper bound over a finite lower one becomes a row, and each constraint cell
		/// becomes one or two rows.
		/// </summary>
		static int Simplex(double[] x0, double[] lo, double[] hi, double[] g0, double[][] coef,
			double[] clo, double[] chi, double fSense, out double[] x)
		{
			int n = x0.Length;
			// x[j] = off[j] + s1[j] * y[k1[j]] - (k2[j] >= 0 ? y[k2[j]] : 0)
			double[] off = new double[n];
			int[] k1 = new int[n], k2 = new int[n];
			double[] s1 = new double[n];
			int nY = 0;
			for (int j = 0; j < n; j++)
			{
				k2[j] = -1;
				if (!double.IsInfinity(lo[j])) { off[j] = lo[j]; s1[j] = 1; k1[j] = nY++; }
				else if (!double.IsInfinity(hi[j])) { off[j] = hi[j]; s1[j] = -1; k1[j] = nY++; }
				else { s1[j] = 1; k1[j] = nY++; k2[j] = nY++; }
			}
			List<double[]> rows = new List<double[]>();
			List<int> rel = new List<int>();   // -1 <=, 0 =, 1 >=
			List<double> rhs = new List<double>();
			Func<double[], double, double[]> toY = delegate(double[] a, double fConst)
			{
				// Returns coefficients on y with the constant in the last slot.
				double[] r = new double[nY + 1];
				r[nY] = fConst;
				for (int j = 0; j < n; j++)
				{
					r[nY] += a[j] * off[j];
					r[k1[j]] += a[j] * s1[j];
					if (k2[j] >= 0) r[k2[j]] -= a[j];
				}
				return r;
			};
			for (int j = 0; j < n; j++)
				if (!double.IsInfinity(lo[j]) && !double.IsInfinity(hi[j]))
				{
					double[] r = new double[nY];
					r[k1[j]] = 1;
					rows.Add(r); rel.Add(-1); rhs.Add(hi[j] - lo[j]);
				}
			for (int i = 1; i < g0.Length; i++)
			{
				double fConst = g0[i] - Enumerable.Range(0, n).Sum(j => coef[i][j] * x0[j]);
				double[] r = toY(coef[i], fConst);
				double[] a = r.Take(nY).ToArray();
				double fLo = clo[i - 1], fHi = chi[i - 1];
				if (fLo == fHi) { rows.Add(a); rel.Add(0); rhs.Add(fLo - r[nY]); continue; }
				if (!double.IsInfinity(fLo)) { rows.Add(a); rel.Add(1); rhs.Add(fLo - r[nY]); }
				if (!double.IsInfinity(fHi)) { rows.Add(a); rel.Add(-1); rhs.Add(fHi - r[nY]); }
			}
			double[] cost = toY(coef[0].Select(f => f * fSense).ToArray(), 0).Take(nY).ToArray();

			int m = rows.Count;
			for (int i = 0; i < m; i++)
				if (rhs[i] < 0)
				{
					rows[i] = rows[i].Select(f => -f).ToArray(); rhs[i] = -rhs[i]; rel[i] = -rel[i];
				}
			int nSlack = rel.Count(r => r != 0), nArt = rel.Count(r => r >= 0);
			int N = nY + nSlack + nArt;
			double[,] T = new double[m + 1, N + 1];
			int[] basis = new int[m];
			bool[] art = new bool[N];
			int nS = nY, nA = nY + nSlack;
			for (int i = 0; i < m; i++)
			{
				for (int j = 0; j < nY; j++) T[i, j] = rows[i][j];
				T[i, N] = rhs[i];
				if (rel[i] == -1) { T[i, nS] = 1; basis[i] = nS++; }
				else
				{
					if (rel[i] == 1) T[i, nS++] = -1;
					T[i, nA] = 1; art[nA] = true; basis[i] = nA++;
				}
			}
			x = null;
			// Phase 1: drive the artificial variables to zero.
			SetCosts(T, basis, m, N, Enumerable.Range(0, N).Select(j => art[j] ? 1.0 : 0.0).ToArray());
			int nStatus = Iterate(T, basis, m, N, j => true);
			if (nStatus == Iter_Limit)
				return nStatus;
			if (-T[m, N] > 1e-7)
				return Infeasible;
			for (int i = 0; i < m; i++)
				if (art[basis[i]])
					for (int j = 0; j < N; j++)
						if (!art[j] && Math.Abs(T[i, j]) > 1e-9) { Pivot(T, basis, i, j, m, N); break; }
			// Phase 2: the objective, with artificial columns kept out.
			SetCosts(T, basis, m, N, Enumerable.Range(0, N).Select(j => j < nY ? cost[j] : 0.0).ToArray());
			nStatus = Iterate(T, basis, m, N, j => !art[j]);
			if (nStatus != Optimal)
				return nStatus;
			double[] y = new double[N];
			for (int i = 0; i < m; i++) y[basis[i]] = T[i, N];
			x = new double[n];
			for (int j = 0; j < n; j++)
				x[j] = off[j] + s1[j] * y[k1[j]] - (k2[j] >= 0 ? y[k2[j]] : 0);
			return Optimal;
		}

		static void SetCosts(double[,] T, int[] basis, int m, int N, double[] cost)
		{
			for (int j = 0; j <= N; j++) T[m, j] = j < N ? cost[j] : 0;
			for (int i = 0; i < m; i++)
			{
				double cb = cost[basis[i]];
				if (cb != 0)
					for (int j = 0; j <= N; j++) T[m, j] -= cb * T[i, j];
			}
		}

		static int Iterate(double[,] T, int[] basis, int m, int N, Func<int, bool> allowed)
		{
			for (int nIter = 0; nIter < 50000; nIter++)
			{
				int e = -1;
				for (int j = 0; j < N && e < 0; j++)
					if (allowed(j) && T[m, j] < -1e-9) e = j;
				if (e < 0)
					return Optimal;
				int r = -1;
				double fBest = 0;
				for (int i = 0; i < m; i++)
					if (T[i, e] > 1e-9)
					{
						double fRatio = T[i, N] / T[i, e];
						if (r < 0 || fRatio < fBest - 1e-12 || (Math.Abs(fRatio - fBest) <= 1e-12 && basis[i] < basis[r])) { r = i; fBest = fRatio; }
					}
				if (r < 0)
					return Unbounded;
				Pivot(T, basis, r, e, m, N);
			}
			return Iter_Limit;
		}

		static void Pivot(double[,] T, int[] basis, int r, int e, int m, int N)
		{
			double p = T[r, e];
			for (int j = 0; j <= N; j++) T[r, j] /= p;
			for (int i = 0; i <= m; i++)
			{
				double f = T[i, e];
				if (i != r && f != 0)
					for (int j = 0; j <= N; j++) T[i, j] -= f * T[r, j];
			}
			basis[r] = e;
		}
	}
}
