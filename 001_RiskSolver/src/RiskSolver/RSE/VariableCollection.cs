/*
 * Presents the engine's variable collection by index or by name. It caches one Variable wrapper
 * per position in a local list whose length is matched to the live Count on every indexer read.
 * Add, Insert, Clear and Remove first dispose and drop every cached wrapper, so any Variable
 * obtained earlier is disposed once the collection changes. Enumeration walks positions through
 * the same indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace RiskSolver.RSE
{
    /// <summary>
    /// Wrapper around lists/array of 
    /// Variable objects
    /// </summary>
    internal class VariableCollection : RSEObject
    {
        internal VariableCollection(Object comClass)
            : base(comClass)
        {
        }

        /// <summary>
        /// Null slots are skipped; they mark positions that have not been fetched yet.
        /// </summary>
        private void Invalidate()
        {
            foreach (Variable v in _Variables)
            {
                if (v != null) v.Dispose();
            }
            _Variables.Clear();
        }

        List<RiskSolver.RSE.Variable> _Variables = new List<RiskSolver.RSE.Variable>();

        internal Int32 Count { get { return (Int32)GetProperty("Count"); } }

        /// <summary>
        /// Returns the Variable at the given index, the index can be a string
        /// or integer. The index of the variable possibly different.
        /// </summary>
        internal Variable this[Object Index]
        {
            get
            {
                Int32 count = Count;
                // For example, with five cached slots and Count now 3, slots 4 and 3 are disposed
                // and removed from the end; with Count 7 instead, two null slots are appended.
                if (_Variables.Count != count)
                {
                    for (Int32 i = _Variables.Count - 1; i >= count; i--)
                    {
                        if (_Variables[i] != null) _Variables[i].Dispose();
                        _Variables.RemoveAt(i);
                    }
                    for (Int32 i = _Variables.Count; i < count; i++)
                    {
                        _Variables.Add(null);
                    }
                }
                // A name lookup always fetches a new wrapper and stores it at the slot given by
                // that Variable's own Index, disposing any wrapper already there. This relies on
                // Index lying in 0..Count-1; otherwise the list throws
                // ArgumentOutOfRangeException.
                if (Index is string)
                {
                    RiskSolver.RSE.Variable v = new RiskSolver.RSE.Variable(GetProperty("Item", Index));
                    Int32 i = v.Index;// Note : may differ from first (string) Index !
                    if (_Variables[i] != null) _Variables[i].Dispose();
                    _Variables[i] = v;
                    return v;
                }
                else
                {
                    // The cast unboxes, so the index must be a boxed Int32; an out-of-range value
                    // throws ArgumentOutOfRangeException from the list.
                    Int32 i = (Int32)Index;
                    if (_Variables[i] == null) _Variables[i] = new RiskSolver.RSE.Variable(GetProperty("Item", Index));
                    return _Variables[i];
                }
            }
        }

        internal Int32 Add(Variable v)
        {
            // Cached wrappers are dropped before the call, because positions can shift after it.
            Invalidate();
            return (Int32)Function("Add", v.ComClass);
        }

        internal void Insert(Int32 Index, Variable v)
        {
            Invalidate();
            Procedure("Insert", Index, v.ComClass);
        }

        internal void Clear()
        {
            Invalidate();
            Procedure("Clear");
        }

        internal void Remove(Object Index)
        {
            Invalidate();
            Procedure("Remove", Index);
        }

        public override void Dispose()
        {
            Invalidate();
            base.Dispose();
        }


        public IEnumerator GetEnumerator()
        {
            return new VariableCollectionEnumerator(this);
        }

        private class VariableCollectionEnumerator : IEnumerator
        {
            private VariableCollection _Variables;

            private Int32 m_nIndex = -1;

            internal VariableCollectionEnumerator(VariableCollection vars)
            {
                _Variables = vars;
            }

            public object Current
            {
                // Current goes through the indexer each time, so it uses the live Count and
                // returns null before the first MoveNext or past the end.
                get
                {
                    if (_Variables.Count > m_nIndex && m_nIndex >= 0)
                        return _Variables[m_nIndex];
                    else
                        return null;
                }
            }

            /// <summary>
            /// MoveNext compares against the live Count, so enumeration follows any change made
            /// while it runs.
            /// </summary>
            public bool MoveNext()
            {
                m_nIndex++;
                return (_Variables.Count > m_nIndex);
            }

            public void Reset()
            {
                m_nIndex = -1;
            }
        }
    }
}
