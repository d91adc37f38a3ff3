/*
 * Four caches of derivative data for the model. AllLinearCollection and AllGradDependCollection
 * hold one matrix per function type and variable type. FcnQuadraticCollection and
 * FcnHessDependCollection hold one per function type, function index and variable type. Each keeps
 * its wrappers in a dictionary keyed by a packed integer. A get re-attaches an existing wrapper to
 * the freshly fetched engine property, or creates and stores a new one. A set sends the caller's
 * matrix to the engine, keeps it in the cache and disposes the wrapper it replaces. The single-key
 * indexers use Variable_Type.All. Dispose disposes every cached matrix and does not call the base
 * Dispose.
 */
using System;
using System.Collections.Generic;

namespace RiskSolver.RSE
{
    internal class AllLinearCollection : RSEObject
    {
        /// <summary>
        /// Maps GetKey(FcnType, VarType) to the one wrapper handed out for that pair, so repeated
        /// gets return the same object.
        /// </summary>
        Dictionary<int, DoubleMatrix> _Matrices = new Dictionary<int, DoubleMatrix>();
        #region Constructor/Destructor
        internal AllLinearCollection(object comClass)
            : base(comClass)
        {
        }
        #endregion

        #region Properties
        static int GetKey(Function_Type FcnType, Variable_Type VarType)
        {
            // The function type goes in bits 8 and up and the variable type in the low 8 bits; for
            // example, values 2 and 3 give (2<<8)|3 = 515. Variable type values must stay below
            // 256, or keys for different pairs collide.
            return ((int)FcnType << 8) | (int)VarType;
        }
        DoubleMatrix GetMatrix(Function_Type FcnType, Variable_Type VarType)
        {
            // The returned wrapper stays owned by the cache, which disposes it in its own Dispose,
            // so callers should not dispose it.
            int nKey = GetKey(FcnType, VarType);
            DoubleMatrix dm;
            if (_Matrices.ContainsKey(nKey))
            {
                dm = _Matrices[nKey];
                dm.Attach(GetProperty("AllLinear", (int)FcnType, (int)VarType));
            }
            else
            {
                dm = _Matrices[nKey] = new DoubleMatrix(GetProperty("AllLinear", (int)FcnType, (int)VarType));
            }
            return dm;
        }
        void SetMatrix(Function_Type FcnType, Variable_Type VarType, DoubleMatrix d)
        {
            // The old wrapper is looked up first, then the engine is updated, then the new matrix
            // takes its place, and only then is the old one disposed. If SetProperty throws, the
            // cache is left unchanged.
            int nKey = GetKey(FcnType, VarType);
            DoubleMatrix dm = null;
            if (_Matrices.ContainsKey(nKey))
            {
                dm = _Matrices[nKey];
            }
            SetProperty("AllLinear", (int)FcnType, (int)VarType, d.ComClass);
            // From here on the cache owns d: a later get re-attaches d itself, and Dispose
            // disposes it.
            _Matrices[nKey] = d;
            if (dm != null && !ReferenceEquals(dm, d)) dm.Dispose();
        }
        internal DoubleMatrix this[Function_Type FcnType]
        {
            // The single-key form reads the pair for Variable_Type.All.
            get
            {
                return GetMatrix(FcnType, Variable_Type.All);
            }
            set
            {
                SetMatrix(FcnType, Variable_Type.All, value);
            }

        }
        internal DoubleMatrix this[Function_Type FcnType, Variable_Type VarType]
        {
            get
            {
                return GetMatrix(FcnType, VarType);
            }
            set
            {
                SetMatrix(FcnType, VarType, value);
            }
        }
        #endregion // Properties

        public override void Dispose()
        {
            // Disposes every cached matrix, including ones callers passed in through the setter,
            // then empties the dictionary.
            foreach (DoubleMatrix d in _Matrices.Values)
            {
                d.Dispose();
            }
            _Matrices.Clear();
        }
    }

    /// <summary>
    /// The same caching as AllLinearCollection, holding DependMatrix wrappers of the AllGradDepend
    /// property; key packing and the get and set rules are identical.
    /// </summary>
    internal class AllGradDependCollection : RSEObject
    {
        Dictionary<int, DependMatrix> _Matrices = new Dictionary<int, DependMatrix>();
        #region Constructor/Destructor
        internal AllGradDependCollection(object comClass)
            : base(comClass)
        {
        }
        #endregion

        #region Properties
        static int GetKey(Function_Type FcnType, Variable_Type VarType)
        {
            return ((int)FcnType << 8) | (int)VarType;
        }
        DependMatrix GetMatrix(Function_Type FcnType, Variable_Type VarType)
        {
            int nKey = GetKey(FcnType, VarType);
            DependMatrix dm;
            if (_Matrices.ContainsKey(nKey))
            {
                dm = _Matrices[nKey];
                dm.Attach(GetProperty("AllGradDepend", (int)FcnType, (int)VarType));
            }
            else
            {
                dm = _Matrices[nKey] = new DependMatrix(GetProperty("AllGradDepend", (int)FcnType, (int)VarType));
            }
            return dm;
        }
        void SetMatrix(Function_Type FcnType, Variable_Type VarType, DependMatrix d)
        {
            int nKey = GetKey(FcnType, VarType);
            DependMatrix dm = null;
            if (_Matrices.ContainsKey(nKey))
            {
                dm = _Matrices[nKey];
            }
            SetProperty("AllGradDepend", (int)FcnType, (int)VarType, d.ComClass);
            _Matrices[nKey] = d;
            if (dm != null && !ReferenceEquals(dm, d)) dm.Dispose();
        }
        internal DependMatrix this[Function_Type FcnType]
        {
            get
            {
                return GetMatrix(FcnType, Variable_Type.All);
            }
            set
            {
                SetMatrix(FcnType, Variable_Type.All, value);
            }
        }
        internal DependMatrix this[Function_Type FcnType, Variable_Type VarType]
        {
            get
            {
                return GetMatrix(FcnType, VarType);
            }
            set
            {
                SetMatrix(FcnType, VarType, value);
            }
        }
        #endregion // Properties
        public override void Dispose()
        {
            foreach (DependMatrix d in _Matrices.Values)
            {
                d.Dispose();
            }
            _Matrices.Clear();
        }
    }

    internal class FcnQuadraticCollection : RSEObject
    {
        /// <summary>
        /// Keyed by a 64-bit value because the key also includes the function index.
        /// </summary>
        Dictionary<ulong, DoubleMatrix> _Matrices = new Dictionary<ulong, DoubleMatrix>();

        #region Constructor/Destructor
        internal FcnQuadraticCollection(object comClass)
            : base(comClass)
        {
        }
        #endregion

        #region Operators

        static ulong GetKey(Function_Type FcnType, int nIndex, Variable_Type VarType)
        {
            // The function index goes in the upper 32 bits, the function type from bit 8 and the
            // variable type in the low 8 bits. Casting through uint keeps a negative index from
            // sign-extending over the lower fields. For example, index 4, type 1 and variable type
            // 2 give (4<<32)|(1<<8)|2 = 17179869442.
            return ((ulong)(uint)nIndex << 32) | ((ulong)(uint)FcnType << 8) | (uint)VarType;
        }
        DoubleMatrix GetMatrix(Function_Type FcnType, int nIndex, Variable_Type VarType)
        {
            // The same get rule as the two-key collections: re-attach the cached wrapper or create
            // and store a new one.
            ulong nKey = GetKey(FcnType, nIndex, VarType);
            DoubleMatrix dm;
            if (_Matrices.ContainsKey(nKey))
            {
                dm = _Matrices[nKey];
                dm.Attach(GetProperty("FcnQuadratic", (int)FcnType, nIndex, (int)VarType));
            }
            else
            {
                dm = _Matrices[nKey] = new DoubleMatrix(GetProperty("FcnQuadratic", (int)FcnType, nIndex, (int)VarType));
            }
            return dm;
        }
        void SetMatrix(Function_Type FcnType, int nIndex, Variable_Type VarType, DoubleMatrix d)
        {
            // The engine is updated before the cache changes, and the replaced wrapper is disposed
            // last; the cache then owns d.
            ulong nKey = GetKey(FcnType, nIndex, VarType);
            DoubleMatrix dm = null;
            if (_Matrices.ContainsKey(nKey))
            {
                dm = _Matrices[nKey];
            }
            SetProperty("FcnQuadratic", (int)FcnType, nIndex, (int)VarType, d.ComClass);
            _Matrices[nKey] = d;
            if (dm != null && !ReferenceEquals(dm, d)) dm.Dispose();
        }
        internal DoubleMatrix this[Function_Type FcnType, int Index]
        {
            // The two-key form reads Variable_Type.All for the given function index.
            get
            {
                return GetMatrix(FcnType, Index, Variable_Type.All);
            }
            set
            {
                SetMatrix(FcnType, Index, Variable_Type.All, value);
            }
        }
        internal DoubleMatrix this[Function_Type FcnType, int Index, Variable_Type VarType]
        {
            get
            {
                return GetMatrix(FcnType, Index, VarType);
            }
            set
            {
                SetMatrix(FcnType, Index, VarType, value);
            }
        }
        #endregion // Operators
        #region Destructor
        public override void Dispose()
        {
            // Disposes all cached matrices and empties the dictionary; the base Dispose is not
            // called.
            foreach (DoubleMatrix d in _Matrices.Values)
            {
                d.Dispose();
            }
            _Matrices.Clear();
        }
        #endregion // Destructor
    }

    /// <summary>
    /// The same three-part keying and caching as FcnQuadraticCollection, holding DependMatrix
    /// wrappers of the FcnHessDepend property.
    /// </summary>
    internal class FcnHessDependCollection : RSEObject
    {
        Dictionary<ulong, DependMatrix> _Matrices = new Dictionary<ulong, DependMatrix>();
        #region Constructor/Destructor
        internal FcnHessDependCollection(object comClass)
            : base(comClass)
        {
        }
        #endregion

        #region Operators

        static ulong GetKey(Function_Type FcnType, int nIndex, Variable_Type VarType)
        {
            // The key is packed the same way as in FcnQuadraticCollection: the index in the upper
            // 32 bits, the function type from bit 8 and the variable type in the low byte.
            return ((ulong)(uint)nIndex << 32) | ((ulong)(uint)FcnType << 8) | (uint)VarType;
        }
        DependMatrix GetMatrix(Function_Type FcnType, int nIndex, Variable_Type VarType)
        {
            ulong nKey = GetKey(FcnType, nIndex, VarType);
            DependMatrix dm;
            if (_Matrices.ContainsKey(nKey))
            {
                dm = _Matrices[nKey];
                dm.Attach(GetProperty("FcnHessDepend", (int)FcnType, nIndex, (int)VarType));
            }
            else
            {
                dm = _Matrices[nKey] = new DependMatrix(GetProperty("FcnHessDepend", (int)FcnType, nIndex, (int)VarType));
            }
            return dm;
        }
        void SetMatrix(Function_Type FcnType, int nIndex, Variable_Type VarType, DependMatrix d)
        {
            ulong nKey = GetKey(FcnType, nIndex, VarType);
            DependMatrix dm = null;
            if (_Matrices.ContainsKey(nKey))
            {
                dm = _Matrices[nKey];
            }
            // The engine receives the new matrix before the cached wrapper for the key is replaced
            // and the old one disposed.
            SetProperty("FcnHessDepend", (int)FcnType, nIndex, (int)VarType, d.ComClass);
            _Matrices[nKey] = d;
            if (dm != null && !ReferenceEquals(dm, d)) dm.Dispose();
        }
        internal DependMatrix this[Function_Type FcnType, int Index]
        {
            get
            {
                return GetMatrix(FcnType, Index, Variable_Type.All);
            }
            set
            {
                SetMatrix(FcnType, Index, Variable_Type.All, value);
            }
        }
        internal DependMatrix this[Function_Type FcnType, int Index, Variable_Type VarType]
        {
            get
            {
                return GetMatrix(FcnType, Index, VarType);
            }
            set
            {
                SetMatrix(FcnType, Index, VarType, value);
            }
        }
        #endregion // Operators
        public override void Dispose()
        {
            // Disposes every cached matrix and empties the dictionary; the base Dispose is not
            // called.
            foreach (DependMatrix d in _Matrices.Values)
            {
                d.Dispose();
            }
            _Matrices.Clear();
        }
    }
}
