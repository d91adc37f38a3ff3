/*
 * Reads the engine's NumFcnHess count, keyed by function type alone, by function type and function
 * index, or by those two plus a variable type. All keys are passed as ints on every read; nothing
 * is cached and Dispose is empty.
 */
namespace RiskSolver.RSE
{
    internal class ModelNumFcnHess : RSEObject
    {
        #region Constructor/Destructor
        internal ModelNumFcnHess(object comClass)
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
                return (int)GetProperty("NumFcnHess", (int)FcnType);
            }
        }
        /// <summary>
        /// The function index is passed through unchanged as the second argument.
        /// </summary>
        internal int this[Function_Type FcnType, int nIndex]
        {
            get
            {
                return (int)GetProperty("NumFcnHess", (int)FcnType, nIndex);
            }
        }
        /// <summary>
        /// The variable type is added as a third argument to the same property.
        /// </summary>
        internal int this[Function_Type FcnType, int nIndex, Variable_Type VarType]
        {
            get
            {
                return (int)GetProperty("NumFcnHess", (int)FcnType, nIndex, (int)VarType);
            }
        }
        #endregion // Properties
    }
}
