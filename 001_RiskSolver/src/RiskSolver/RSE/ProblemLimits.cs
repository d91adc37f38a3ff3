/*
 * Reads the engine's size limits and counts for a problem, covering variables, functions and
 * dependents by kind, bounds, integers, chance constraints, sparsity and a problem-type string.
 * Every property is read-only and is fetched from the engine on each access with nothing cached,
 * so each read reflects the engine's state at that moment.
 */
namespace RiskSolver.RSE
{
    /// <summary>
    /// interface for the RSEProblemLimits object. On object of this type is created 
    /// by calling the CreateProblemLimitsObject method of the DLL.
    /// </summary>
    internal class ProblemLimits : RSEObject
    {
        /// <summary>
        /// Wraps an existing COM limits object.
        /// </summary>
        internal ProblemLimits(object comClass) : base(comClass)
        {
        }

        /// <summary>
        /// Creates a new engine limits object through the resource locator.
        /// </summary>
        internal ProblemLimits() : this(Global.ResourceLocator.CreateProblemLimitsObject())
        {
        }

        /// <summary>
        /// Each int property unboxes the engine result directly, so a boxed value of any other
        /// numeric type makes the cast throw InvalidCastException.
        /// </summary>
        internal int SmoothQuad { get { return (int)GetProperty("SmoothQuad"); } }

        internal int VarAll { get { return (int)GetProperty("VarAll"); } }

        internal int VarSmooth { get { return (int)GetProperty("VarSmooth"); } }

        internal int VarLinear { get { return (int)GetProperty("VarLinear"); } }

        internal int VarRecourse { get { return (int)GetProperty("VarRecourse"); } }

        internal int VarUncertain { get { return (int)GetProperty("VarUncertain"); } }

        internal int Bounds { get { return (int)GetProperty("Bounds"); } }

        internal int Integers { get { return (int)GetProperty("Integers"); } }

        internal int FcnAll { get { return (int)GetProperty("FcnAll"); } }

        internal int FcnSmooth { get { return (int)GetProperty("FcnSmooth"); } }

        internal int FcnLinear { get { return (int)GetProperty("FcnLinear"); } }

        internal int FcnRecourse { get { return (int)GetProperty("FcnRecourse"); } }

        internal int FcnUncertain { get { return (int)GetProperty("FcnUncertain"); } }

        internal int DepAll { get { return (int)GetProperty("DepAll"); } }

        internal int DepSmooth { get { return (int)GetProperty("DepSmooth"); } }

        internal int DepLinear { get { return (int)GetProperty("DepLinear"); } }

        internal int DepRecourse { get { return (int)GetProperty("DepRecourse"); } }

        internal int DepUncertain { get { return (int)GetProperty("DepUncertain"); } }

        internal int DepBounds { get { return (int)GetProperty("DepBounds"); } }

        internal int DepIntegers { get { return (int)GetProperty("DepIntegers"); } }

        internal int FcnChance { get { return (int)GetProperty("FcnChance"); } }

        /// <summary>
        /// The only floating-point limit, unboxed as double under the same exact-type rule.
        /// </summary>
        internal double Sparsity { get { return (double)GetProperty("Sparsity"); } }

        /// <summary>
        /// A string cast, so a null result from the engine comes back as null rather than throwing.
        /// </summary>
        internal string ProbType { get { return (string)GetProperty("ProbType"); } }
    }
}
