/*
 * Reports how many variables of a given type the model has by reading the engine's NumVariables
 * property with the type as an int argument; nothing is cached.
 */
namespace RiskSolver.RSE
{
    internal class ModelNumVariables : RSEObject
    {
        #region Constructor/Destructor

        internal ModelNumVariables(object comClass)
            : base(comClass)
        {
        }
        /// <summary>
        /// Empty: it neither releases anything nor calls the base Dispose.
        /// </summary>
        public override void  Dispose()
        {
        }
        #endregion
        #region Properties

        internal int this[Variable_Type VarType]
        {
            get
            {
                return (int)GetProperty("NumVariables", (int)VarType);
            }
        }
        #endregion // Properties
    }
}
