// The test project reaches the add-in's internal classes (validators, forms) directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RiskSolver.Tests")]
