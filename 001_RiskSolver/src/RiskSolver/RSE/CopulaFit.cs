/*
 * Fits copula dependence parameters to paired or multi-column sample data by passing each call to
 * the native engine object held in _comClass. Each C# overload maps to its own numbered engine
 * member, such as rank_fit1 or frank_fit3, so the numeric suffix decides which engine routine
 * runs. Calls that only take inputs go through the inherited Function helper and cast its result.
 * Calls that also return values through out parameters use reflection's InvokeMember with a
 * ParameterModifier that marks those positions as by-reference, then read the values back from the
 * argument array. No state is kept between calls, so the methods can run in any order.
 */
using System.Reflection;

namespace RiskSolver.RSE
{
    /// <summary>
    /// Summary description for CopulaFit.
    /// </summary>
    internal class CopulaFit : RSEObject
    {
        /// <summary>
        /// There is no parameterless constructor here, so every instance wraps an engine object
        /// that the caller already holds.
        /// </summary>
        internal CopulaFit(object comClass) : base(comClass) { }

        // ValFit methods
        internal double rank_fit(double rho)
        {
            // Scalar overload: passes one number to rank_fit1 and unboxes the returned object to
            // double. An engine result of any other boxed type makes the cast throw
            // InvalidCastException.
            return (double)Function("rank_fit1", rho);
        }
        /// <summary>
        /// Two-vector overload: the paired samples Vx and Vy go to rank_fit2 as two separate
        /// arguments.
        /// </summary>
        internal double rank_fit(double[] Vx, double[] Vy)
        {
            return (double)Function("rank_fit2", Vx, Vy);
        }
        /// <summary>
        /// Matrix overload: the whole matrix goes to rank_fit3, and the result is cast to
        /// double[,], so the engine must return a two-dimensional double array.
        /// </summary>
        internal double[,] rank_fit(double[,] V)
        {
            return (double[,])Function("rank_fit3", V);
        }
        /// <summary>
        /// Returns the statistic from the engine routine kendall_tau and also sets z and prob
        /// through out parameters. This is the pattern every out-parameter method in this class
        /// follows.
        /// </summary>
        internal double kendall_tau(double[,] V, out double z, out double prob)
        {
            // The out parameters must be assigned before they are boxed into oa. The zeros are
            // only placeholders for the engine to overwrite.
            z = 0; prob = 0;
            // Boxing copies z and prob into oa, so the engine's writes land in the array and not
            // in the locals. That is why the values are read back from oa[1] and oa[2] after the
            // call.
            object[] oa = new object[] { V, z, prob };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            // Marks positions 1 and 2 (z and prob) as by-reference for the late-bound call, while
            // position 0, the matrix, stays by-value. The flagged indexes must match the order of
            // oa, so adding or reordering arguments means moving these indexes as well.
            pm[1] = pm[2] = true;
            // Called through InvokeMember rather than Function so that the ParameterModifier array
            // can be supplied. The returned object is the statistic itself and is unboxed on the
            // last line.
            object o = _comClass.GetType().InvokeMember("kendall_tau",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            z = (double)oa[1];
            prob = (double)oa[2];
            return (double)o;
        }
        /// <summary>
        /// Frank overloads: suffix 1 takes a scalar, 2 and 3 take a vector pair, and 4 and 5 take a
        /// matrix. Suffixes 3 and 5 also report prob.
        /// </summary>
        internal double frank_fit(double tau)
        {
            return (double)Function("frank_fit1", tau);
        }
        internal double frank_fit(double[] Vx, double[] Vy)
        {
            return (double)Function("frank_fit2", Vx, Vy);
        }
        internal double frank_fit(double[] Vx, double[] Vy, out double prob)
        {
            // In frank_fit3 only index 2 (prob) is by-reference, so Vx and Vy are sent as values.
            prob = 0;
            object[] oa = new object[] { Vx, Vy, prob };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[2] = true;
            object o = _comClass.GetType().InvokeMember("frank_fit3",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            prob = (double)oa[2];
            return (double)o;
        }
        internal double frank_fit(double[,] V)
        {
            return (double)Function("frank_fit4", V);
        }
        internal double frank_fit(double[,] V, out double prob)
        {
            // In the matrix form prob sits at index 1, directly after V, so that is the only
            // position flagged.
            prob = 0;
            object[] oa = new object[] { V, prob };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[1] = true;
            object o = _comClass.GetType().InvokeMember("frank_fit5",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            prob = (double)oa[1];
            return (double)o;
        }
        /// <summary>
        /// Gumbel overloads mirror the Frank ones one for one, with the same suffix numbering and
        /// the same by-reference positions for prob.
        /// </summary>
        internal double gumbel_fit(double tau)
        {
            return (double)Function("gumbel_fit1", tau);
        }
        internal double gumbel_fit(double[] Vx, double[] Vy)
        {
            return (double)Function("gumbel_fit2", Vx, Vy);
        }
        internal double gumbel_fit(double[] Vx, double[] Vy, out double prob)
        {
            prob = 0;
            object[] oa = new object[] { Vx, Vy, prob };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[2] = true;
            object o = _comClass.GetType().InvokeMember("gumbel_fit3",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            prob = (double)oa[2];
            return (double)o;
        }
        internal double gumbel_fit(double[,] V)
        {
            return (double)Function("gumbel_fit4", V);
        }
        internal double gumbel_fit(double[,] V, out double prob)
        {
            prob = 0;
            object[] oa = new object[] { V, prob };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[1] = true;
            object o = _comClass.GetType().InvokeMember("gumbel_fit5",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            prob = (double)oa[1];
            return (double)o;
        }
        /// <summary>
        /// Clayton overloads follow the same suffix and prob layout as the Frank and Gumbel
        /// families.
        /// </summary>
        internal double clayton_fit(double tau)
        {
            return (double)Function("clayton_fit1", tau);
        }
        internal double clayton_fit(double[] Vx, double[] Vy)
        {
            return (double)Function("clayton_fit2", Vx, Vy);
        }
        internal double clayton_fit(double[] Vx, double[] Vy, out double prob)
        {
            prob = 0;
            object[] oa = new object[] { Vx, Vy, prob };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[2] = true;
            object o = _comClass.GetType().InvokeMember("clayton_fit3",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            prob = (double)oa[2];
            return (double)o;
        }
        internal double clayton_fit(double[,] V)
        {
            return (double)Function("clayton_fit4", V);
        }
        internal double clayton_fit(double[,] V, out double prob)
        {
            prob = 0;
            object[] oa = new object[] { V, prob };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[1] = true;
            object o = _comClass.GetType().InvokeMember("clayton_fit5",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            prob = (double)oa[1];
            return (double)o;
        }
        /// <summary>
        /// Gaussian suffixes 1 to 3 follow the same scalar and vector-pair layout as the other
        /// families.
        /// </summary>
        internal double gauss_fit(double tau)
        {
            return (double)Function("gauss_fit1", tau);
        }
        internal double gauss_fit(double[] Vx, double[] Vy)
        {
            return (double)Function("gauss_fit2", Vx, Vy);
        }
        internal double gauss_fit(double[] Vx, double[] Vy, out double prob)
        {
            prob = 0;
            object[] oa = new object[] { Vx, Vy, prob };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[2] = true;
            object o = _comClass.GetType().InvokeMember("gauss_fit3",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            prob = (double)oa[2];
            return (double)o;
        }
        /// <summary>
        /// Unlike the other families, the Gaussian matrix forms return double[,] rather than a
        /// single double, and they take no prob out parameter.
        /// </summary>
        internal double[,] gauss_fit(double[,] V)
        {
            return (double[,])Function("gauss_fit4", V);
        }
        /// <summary>
        /// bRhoVsTau is sent by value as the second argument of gauss_fit5.
        /// </summary>
        internal double[,] gauss_fit(double[,] V, bool bRhoVsTau)
        {
            return (double[,])Function("gauss_fit5", V, bRhoVsTau);
        }
        /// <summary>
        /// The U-suffixed Student fits call the separate engine routines student_fitU1 and
        /// student_fitU2. df comes back through the by-reference slot right after the data
        /// arguments: index 2 for the vector pair and index 1 for the matrix.
        /// </summary>
        internal double student_fitU(double[] Ux, double[] Uy, out double df)
        {
            df = 0;
            object[] oa = new object[] { Ux, Uy, df };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[2] = true;
            object o = _comClass.GetType().InvokeMember("student_fitU1",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            df = (double)oa[2];
            return (double)o;
        }
        internal double[,] student_fitU(double[,] U, out double df)
        {
            df = 0;
            object[] oa = new object[] { U, df };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[1] = true;
            object o = _comClass.GetType().InvokeMember("student_fitU2",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            df = (double)oa[1];
            return (double[,])o;
        }
        /// <summary>
        /// The plain Student fits always return df by reference, even in the overloads without a
        /// prob argument.
        /// </summary>
        internal double student_fit(double[] Vx, double[] Vy, out double df)
        {
            df = 0;
            object[] oa = new object[] { Vx, Vy, df };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[2] = true;
            object o = _comClass.GetType().InvokeMember("student_fit1",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            df = (double)oa[2];
            return (double)o;
        }
        internal double student_fit(double[] Vx, double[] Vy, out double df, bool bFitVsEmpiric)
        {
            df = 0;
            // bFitVsEmpiric sits after df in oa, so it travels by value and index 2 remains the
            // only by-reference slot.
            object[] oa = new object[] { Vx, Vy, df, bFitVsEmpiric };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[2] = true;
            object o = _comClass.GetType().InvokeMember("student_fit2",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            df = (double)oa[2];
            return (double)o;
        }
        /// <summary>
        /// Matrix Student forms return double[,] and carry df at index 1. student_fit4 adds
        /// bFitVsEmpiric at index 2, which is sent by value.
        /// </summary>
        internal double[,] student_fit(double[,] V, out double df)
        {
            df = 0;
            object[] oa = new object[] { V, df };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[1] = true;
            object o = _comClass.GetType().InvokeMember("student_fit3",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            df = (double)oa[1];
            return (double[,])o;
        }
        internal double[,] student_fit(double[,] V, out double df, bool bFitVsEmpiric)
        {
            df = 0;
            object[] oa = new object[] { V, df, bFitVsEmpiric };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[1] = true;
            object o = _comClass.GetType().InvokeMember("student_fit4",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            df = (double)oa[1];
            return (double[,])o;
        }
    }
}
