/*
 * Wraps an engine matrix whose cells hold Depend_Type values. Callers can size it, fill it from
 * dense or sparse inputs, read and set single cells, and read its internal storage arrays. Every
 * member forwards to the engine object, with enum values sent as int and cast back to their enum
 * type on the way out. Nothing is cached, so each property read reflects the engine's current
 * state.
 */
namespace RiskSolver.RSE
{
    /// <summary>
    /// Summary description for DependMatrix.
    /// </summary>
    internal class DependMatrix : RSEObject
    {
        internal DependMatrix(object comClass) : base(comClass) { }

        internal void Create(int Rows, int Columns)
        {
            Procedure("Create", Rows, Columns);
        }
        /// <summary>
        /// Elements is typed object, so any array the engine accepts is passed through without
        /// conversion.
        /// </summary>
        internal void InitDense(int Rows, int Columns, object Elements)
        {
            Procedure("InitDense", Rows, Columns, Elements);
        }
        /// <summary>
        /// Starts, Indices and Elements are handed over unchanged. MajorStart, MajorLength and
        /// MinorIndex below each read back one entry by position.
        /// </summary>
        internal void InitSparse(int Rows, int Columns, object Starts, object Indices, object Elements)
        {
            Procedure("InitSparse", Rows, Columns, Starts, Indices, Elements);
        }
        internal void Destroy()
        {
            Procedure("Destroy");
        }
        internal void Clear()
        {
            Procedure("Clear");
        }
        internal bool IsEmpty { get { return (bool)GetProperty("IsEmpty"); } }
        internal bool IsSparse { get { return (bool)GetProperty("IsSparse"); } }
        /// <summary>
        /// The setter sends the enum as an int. The getter unboxes the engine value straight to
        /// Array_Order, which the runtime allows when the boxed value is an int.
        /// </summary>
        internal Array_Order ArrayOrder
        {
            get { return (Array_Order)GetProperty("ArrayOrder"); }
            set { SetProperty("ArrayOrder", (int)value); }
        }
        internal int MajorDim { get { return (int)GetProperty("MajorDim"); } }
        internal int MinorDim { get { return (int)GetProperty("MinorDim"); } }
        internal int Rows { get { return (int)GetProperty("Rows"); } }
        internal int Columns { get { return (int)GetProperty("Columns"); } }
        internal Depend_Type Element(int nIndex)
        {
            return (Depend_Type)GetProperty("Element", nIndex);
        }
        internal int MajorStart(int nIndex)
        {
            return (int)GetProperty("MajorStart", nIndex);
        }
        internal int MajorLength(int nIndex)
        {
            return (int)GetProperty("MajorLength", nIndex);
        }
        internal int MinorIndex(int nIndex)
        {
            return (int)GetProperty("MinorIndex", nIndex);
        }
        /// <summary>
        /// The three Internal properties return the engine's storage objects untyped, leaving the
        /// caller to cast them.
        /// </summary>
        internal object InternalMajorStarts
        {
            get { return GetProperty("InternalMajorStarts"); }
        }
        internal object InternalMinorIndices
        {
            get { return GetProperty("InternalMinorIndices"); }
        }
        internal object InternalValues
        {
            get { return GetProperty("InternalValues"); }
        }
        /// <summary>
        /// Row and Column go to the engine's Value property as separate arguments, and the setter
        /// appends the enum as an int after them.
        /// </summary>
        internal Depend_Type this[int Row, int Column]
        {
            get { return (Depend_Type)GetProperty("Value", Row, Column); }
            set { SetProperty("Value", Row, Column, (int)value); }
        }
        /// <summary>
        /// NZBgn, NZEnd and NZCancel only run the engine procedures of those names. No pairing
        /// between them is checked here.
        /// </summary>
        internal void NZBgn()
        {
            Procedure("NZBgn");
        }
        internal void NZEnd()
        {
            Procedure("NZEnd");
        }
        internal void NZCancel()
        {
            Procedure("NZCancel");
        }
    }
}
