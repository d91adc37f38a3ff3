/*
 * Enumerates correlation options: a Reflex choice over two variables, rank correlation or copula
 * kind, and the Archimedean family.
 */
namespace RiskSolver.Correlations
{
    /// <summary>
    /// Both is 3, the sum of Var1 and Var2.
    /// </summary>
    public enum Reflex
    {
        None = 0,
        Var1 = 1,
        Var2 = 2,
        Both = 3,
    }

    /// <summary>
    /// CorrelationMatrix is the type PsiCorrMatrix gives, a rank correlation.
    /// </summary>
    public enum CorrelationType
    {
        RankCorrelation = 0,
        CorrelationMatrix = RankCorrelation,
        GaussianCopula = 1,
        StudentCopula = 2,
        ArchimedeanCopula = 3,
    }

    public enum ArchimedeanType
    {
        Clayton = 0,
        Frank = 1,
        Gumbel = 2,
    }
}
