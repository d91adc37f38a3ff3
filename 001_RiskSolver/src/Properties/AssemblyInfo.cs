using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RiskSolver.Tests")]
