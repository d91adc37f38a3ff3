/*
 * Wraps the engine's collection of parameters and forwards count, indexing and edits to the COM
 * object. Every Parameter returned by the indexer is remembered by name so the collection can
 * dispose it later. Add, Insert, Clear, Remove and Dispose first dispose and forget all remembered
 * wrappers, so parameters obtained before an edit must be fetched again. Enumeration goes through
 * an index-based enumerator that calls the indexer for each position.
 */
namespace RiskSolver.RSE
{
    using System.Reflection;
    using System.Collections;
    using System.Collections.Generic;
    internal class ParameterCollection : RSEObject
    {
        /// <summary>
        /// Keyed by Parameter.Name; holds only the latest wrapper handed out for each name.
        /// </summary>
        private Dictionary<string, Parameter> _Parameters = new Dictionary<string, Parameter>();
        internal ParameterCollection(object comClass) : base(comClass)
        {
        }

        #region Dictionary
        private void Invalidate()
        {
            foreach (Parameter parameter in _Parameters.Values)
                parameter.Dispose();
            _Parameters.Clear();
        }
        #endregion Dictionary

        internal int Count
        {
            get { return (int)this.GetProperty("Count"); }
        }
        internal Parameter this[object Index]
        {
            get
            {
                // Each access fetches the parameter again; if a wrapper with the same name is
                // already held it is re-attached to the new value and returned. For example,
                // reading this[0] twice gives the same wrapper, so the first result stays usable.
                Parameter parameter = new Parameter(this.GetProperty("Item", Index));
                if (_Parameters.ContainsKey(parameter.Name))
                {
                    _Parameters[parameter.Name].Attach(parameter.Detach());
                    return _Parameters[parameter.Name];
                }
                _Parameters[parameter.Name] = parameter;
                return parameter;
            }
        }

        internal int Add(Parameter v)
        {
            this.Invalidate();
            return (int)this.Function(
                "Add",
                v.ComClass
            );
        }

        internal void Insert(int Index, Parameter v)
        {
            this.Invalidate();
            this.Procedure("Insert", Index, v.ComClass);
        }

        internal void Clear()
        {
            this.Invalidate();
            this.Procedure("Clear");
        }

        internal void Remove(object Index)
        {
            this.Invalidate();
            this.Procedure("Remove", Index);
        }

        public override void Dispose()
        {
            this.Invalidate();
            base.Dispose();
        }

        public IEnumerator GetEnumerator()
        {
            return new ParameterCollectionEnumerator(this);
        }

        private class ParameterCollectionEnumerator : IEnumerator
        {
            /// <summary>
            /// Starts before the first item; MoveNext must be called once before Current returns
            /// anything.
            /// </summary>
            private int m_nIndex = -1;
            private ParameterCollection _Parameters;
            internal ParameterCollectionEnumerator(ParameterCollection vars)
            {
                _Parameters = vars;
            }
            public object Current
            {
                get
                {
                    // Out-of-range positions give null. Each read goes through the indexer, so it
                    // also disposes the wrapper returned by the previous read of the same item.
                    if (_Parameters.Count > m_nIndex && m_nIndex >= 0)
                        return _Parameters[m_nIndex];
                    return null;
                }
            }
            public bool MoveNext()
            {
                m_nIndex++;
                // Count is read from the engine on every step. With a Count of 2, MoveNext returns
                // true at 0 and 1 and false at 2.
                return _Parameters.Count > m_nIndex;
            }
            public void Reset()
            {
                m_nIndex = -1;
            }
        }
    }
}
