/*
 * Wraps the engine's function collection and keeps a list of Function wrappers that mirrors the
 * engine's item positions, filling it lazily as items are read. Every indexer access first resizes
 * the list to the engine's Count, then wraps the requested item by position or by name; a by-name
 * lookup is stored under the item's own Index. Add, Insert, Clear and Remove dispose and empty the
 * whole cache before forwarding to the engine, because the positions may change. The nested
 * enumerator walks positions 0 to Count−1 through the indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections;


namespace RiskSolver.RSE
{
    internal class FunctionCollection : RSEObject, IEnumerable
    {
        #region Members
        /// <summary>
        /// Slot i holds the wrapper for engine position i, or null if that item has not been read
        /// since the last invalidation.
        /// </summary>
        private List<Function> _Functions = new List<Function>();
        #endregion
        #region Constructor / Destructor

        internal FunctionCollection(object comClass) : base(comClass)
        {
        }

        // invalidate saved objects
        private void Invalidate()
        {
            // Disposes every cached wrapper and empties the list; any exception is caught and
            // ignored, so the engine call that follows still runs.
            try
            {
                foreach (Function f in _Functions)
                {
                    if (f != null)
                        f.Dispose();
                }
                _Functions.Clear();
            }
            catch
            {
            }
        }

        #endregion
        #region Properties
        internal int Count
        {
            get
            {
                // Read live from the engine on each access; the cache length is not used as the
                // count.
                return (int)GetProperty("Count");
            }
        }

        internal Function this[object Index]
        {
            get
            {
                // Syncs the cache length with the engine first. For example, with 5 cached slots
                // and a Count of 3, slots 4 and 3 are disposed and removed; with 2 slots and a
                // Count of 4, two nulls are appended.
                int nCount = Count;
                if (_Functions.Count != nCount)
                {
                    for (int i = _Functions.Count - 1; i >= nCount; i--)
                    {
                        if (_Functions[i] != null)
                            _Functions[i].Dispose();
                        _Functions.RemoveAt(i);
                    }
                    for (int i = _Functions.Count; i < nCount; i++)
                    {
                        _Functions.Add((Function)null);
                    }
                }
                if (Index is string)
                {
                    // A string key always fetches the function again and stores it at the slot its
                    // Index reports, re-attaching any wrapper already in that slot.
                    Function f = new Function(GetProperty("Item", Index));
                    int p = f.Index;
                    if (_Functions[p] != null)
                    {
                        _Functions[p].Attach(f.Detach());
                        return _Functions[p];
                    }
                    _Functions[p] = f;
                    return f;
                }
                else
                {
                    // Any other key must be a boxed int, or the unbox throws; an index outside
                    // 0..Count−1 throws from the list.
                    int i = (int)Index;
                    if (_Functions[i] == null)
                    {
                        _Functions[i] = new Function(GetProperty("Item", Index));
                    }
                    return _Functions[i];
                }
            }
        }
        #endregion
        #region Functions
        internal int Add(Function f)
        {
            // The whole cache is dropped before the engine changes, so no stale wrapper stays at a
            // shifted position.
            Invalidate();
            return (int)Function("Add", f.ComClass);
        }

        internal void Insert(int Index, Function f)
        {
            Invalidate();
            Procedure("Insert", Index, f.ComClass);
        }

        internal void Clear()
        {
            Invalidate();
            Procedure("Clear");
        }

        internal void Remove(object Index)
        {
            Invalidate();
            Procedure("Remove", Index);
        }
        #endregion
        #region Destructor
        public override void Dispose()
        {
            Invalidate();
            base.Dispose();
        }
        #endregion
        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new FunctionCollectionEnumerator(this);
        }
        private class FunctionCollectionEnumerator : IEnumerator
        {
            #region Members
            private FunctionCollection _Functions;
            /// <summary>
            /// Starts at −1 so that the first MoveNext lands on position 0.
            /// </summary>
            private int m_nIndex = -1;
            #endregion
            #region Constructor

            internal FunctionCollectionEnumerator(FunctionCollection funcs)
            {
                _Functions = funcs;
            }
            #endregion
            #region IEnumerator Members

            public object Current
            {
                get
                {
                    // Returns null before the first MoveNext and after the end; each check reads
                    // Count from the engine again.
                    if (_Functions.Count > m_nIndex && m_nIndex >= 0)
                    {
                        return _Functions[m_nIndex];
                    }
                    return null;
                }
            }

            public bool MoveNext()
            {
                m_nIndex++;
                return _Functions.Count > m_nIndex;
            }

            public void Reset()
            {
                m_nIndex = -1;
            }
            #endregion
        }
        #endregion // IEnumerable Members
    }
}
