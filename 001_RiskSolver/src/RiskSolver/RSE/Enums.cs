/*
 * Declares the shared enumerations and callback delegates used by the engine, simulation model and
 * reports. A cube kind sits in the low four bits and a simulation statistic kind in the bits
 * above, so the two can be combined into one value and separated again with each type's Mask
 * member.
 */
using System;

namespace RiskSolver.RSE
{
	public enum Solve_Type { Solve, Analyse, NoIntegers, SolveForRecourse, SimOpt, Cluster }
	/// <summary>
	/// Mask = 15 keeps only the low four bits, which hold the values 0 to 4 used here. Normal is
	/// the cube of a plain simulation, the same value as Simulation.
	/// </summary>
	public enum SolverCube_Type { None = 0, Sensitivity = 1, Simulation = 2, Optimization = 3, SimStat = 4, Mask = 15, Normal = Simulation }
	public enum SolverSimCube_Type { None = 0, 
		/// <summary>
		/// Each statistic is its index shifted left four bits. For example, Mean = 5 &lt;&lt; 4 =
		/// 0x50; OR-ing it with Simulation (2) gives 0x52, and masking with 0xFF0 returns 0x50.
		/// </summary>
		Trial = 1 << 4, Freq = 2 << 4, Kurt = 3 << 4, Max = 4 << 4, Mean = 5 << 4, Min = 6 << 4, Mode = 7 << 4,
		Perc = 8 << 4, Rng = 9 << 4, Skew = 10 << 4, StDev = 11 << 4, Tar = 12 << 4, Var = 13 << 4, AbsDev = 14 << 4, BVaR = 15 << 4, CVaR = 16 << 4,
		SemDev = 17 << 4, SemVar = 18 << 4, Corr = 19 << 4, MeanCI = 20 << 4, StDevCI = 21 << 4, TrialsCI = 22 << 4, AveDev = 23 << 4,
		DevSq = 24 << 4, Geom = 25 << 4, Harm = 26 << 4, Lexis = 27 << 4, Median = 28 << 4, StErr = 29 << 4, Sum = 30 << 4, Variabil = 31 << 4,
		Count = 32 << 4, Gain = 33 << 4, GainRatio = 34 << 4, Loss = 35 << 4, LossRatio = 36 << 4, ValMargin = 37 << 4,
		Mask = 0xFF0
	}
	public enum Solver_Type { Simulate, Minimize, Maximize, FindFeas }
	public enum Stochastic_Type { NA, NonStochastic, Stochastic } // used for S, y, x, and mdlinfo stats
	/// <summary>
	/// Case, Uncertain, Decision and Recourse are distinct bits, so they can be combined, while All
	/// is zero.
	/// </summary>
	public enum Variable_Type { All = 0, Case = 1, Uncertain = 2, Decision = 4, Recourse = 8 }
	internal enum VaryParametersType { None = 0, Sim = 1, Opt = 2, Sen = 4 }

	public enum Statistics_Type // must match RSTypes.Statistics
	{
		None, Kurt, Max, Mean, Min, Mode, Perc, Rng, Skew, StDev, Tar, Var, AbsDev, BVaR, CVaR, SemDev, SemVar,
		Corr, Freq,	MeanCI,	StDevCI, TrialsCI, AveDev, DevSq, Geom,	Harm, Lexis, Median,StErr, Sum,	Variabil,
		/// <summary>
		/// Implicit values run from None = 0 to ExpValMargin = 36; the last three jump to 59 to 61.
		/// The order differs from SolverSimCube_Type (here Freq is 18, there its index is 2), so
		/// values do not convert between the two by number.
		/// </summary>
		Count, ExpGain, ExpGainRatio, ExpLoss, ExpLostRatio, ExpValMargin, MeanCIB=59, SemDev2=60, SemVar2=61, // must match RSTypes.Statistics
		// A statistic given no known number, as when a list entry has none: the same value as None.
		Unknown = None
	};

	public delegate void StateChangedEvent(EventArgs e);

	/// <summary>
	/// Positions in a distribution's ControlParams: 0 holds the shift of its lower bound, 1 and 2
	/// the lower and upper truncation bounds.
	/// </summary>
	internal static class CP
	{
		internal const int LowerBound = 0;
		internal const int Min = 1;
		internal const int Max = 2;
	}
}

namespace RiskSolver.Solver_API
{
	/// <summary>
	/// Status of one optimization, numbered as Optimize_Status: 5 means no feasible solution was
	/// found.
	/// </summary>
	public enum SolverStatus { NoFeasibleSol = 5 }
}

namespace RiskSolver.SimModel
{
	public enum CorrWeightType { None = 0, MostLike = 1, MoreLike = 2, LeastLike = 3};
}

namespace RiskSolver.Reports
{
	public delegate int OptEvaluator_Evaluate(int nOpt);
	public delegate bool OptEvaluator_QQ();
	public delegate int SimEvaluator_Evaliuate(int nSim);
}
