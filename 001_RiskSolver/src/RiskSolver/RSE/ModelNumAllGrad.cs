/*
 * Reads the engine's NumAllGrad count for a function type, optionally narrowed by a variable type,
 * with both passed as ints on every access. Nothing is cached, and Dispose is empty.
 */
namespace RiskSolver.RSE
{
    internal class ModelNumAllGrad : RSEObject
    {
        #region Constructor/Destructor
        internal ModelNumAllGrad(object comClass)
            : base(comClass)
        {
        }
        public override void Dispose()
        {
        }
        #endregion
        #region Properties
        internal int this[Function_Type FcnType]
        {
            get
            {
                return (int)GetProperty("NumAllGrad", (int)FcnType);
            }
        }
        /// <summary>
        /// The two-key form adds the variable type as a second argument to the same property.
        /// </summary>
        internal int this[Function_Type FcnType, Variable_Type VarType]
        {
            get
            {
                return (int)GetProperty("NumAllGrad", (int)FcnType, (int)VarType);
            }
        }
        #endregion // Properties
    }
}
