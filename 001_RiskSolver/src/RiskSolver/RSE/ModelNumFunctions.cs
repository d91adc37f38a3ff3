/*
 * Reports how many functions of a given type the model has by reading the engine's NumFunctions
 * property with the type as an int argument; nothing is cached.
 */
namespace RiskSolver.RSE
{
    internal class ModelNumFunctions : RSEObject
    {
        #region Constructor/Destructor
        internal ModelNumFunctions(object comClass)
            : base(comClass)
        {
        }
        /// <summary>
        /// Empty: it neither releases anything nor calls the base Dispose.
        /// </summary>
        public override void Dispose()
        {
        }
        #endregion
        #region Properties
        internal int this[Function_Type FcnType]
        {
            get
            {
                return (int)GetProperty("NumFunctions", (int)FcnType);
            }
        }
        #endregion // Properties
    }
}
