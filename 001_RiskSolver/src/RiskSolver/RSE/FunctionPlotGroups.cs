/*
 * Wraps the engine's list of plot groups and caches one read-only double buffer per group index.
 * Every indexer read resyncs the cache length with the engine's Count. It then either creates the
 * buffer for that slot or re-attaches the existing buffer to the freshly fetched item, so the same
 * buffer object is returned for an index across reads.
 */
using System;
using System.Collections.Generic;

namespace RiskSolver.RSE
{
    internal class FunctionPlotGroups : RSEObject
    {
        #region Members
        /// <summary>
        /// Slot i holds the buffer for group i, or null if it has not been read yet.
        /// </summary>
        List<DoubleBufferRO> _arrBuffers = new List<DoubleBufferRO>();
        #endregion
        #region Constructor/Destructor
        internal FunctionPlotGroups(object comClass)
            : base(comClass)
        {
        }
        #endregion
        #region Properties
        internal int Count
        {
            get
            {
                return (int)GetProperty("Count");
            }
        }
        internal DoubleBufferRO this[int Index]
        {
            get
            {
                // For example, with 1 cached slot and a Count of 3, two nulls are appended; with 4
                // slots and a Count of 2, slots 3 and then 2 are disposed and removed from the
                // end.
                int nCount = Count;
                while (_arrBuffers.Count < nCount) _arrBuffers.Add(null);
                while (_arrBuffers.Count > nCount)
                {
                    if (_arrBuffers[_arrBuffers.Count - 1] != null) _arrBuffers[_arrBuffers.Count - 1].Dispose();
                    _arrBuffers.RemoveAt(_arrBuffers.Count - 1);
                }
                if (_arrBuffers[Index] == null)
                {
                    _arrBuffers[Index] = new DoubleBufferRO(GetProperty("Item", Index));
                }
                else
                {
                    _arrBuffers[Index].Attach(GetProperty("Item", Index));
                }
                return _arrBuffers[Index];
            }
        }
        #endregion
        #region Destructor
        public override void Dispose()
        {
            // Disposes the buffers from the last slot to the first, skips empty slots, then clears
            // the list before the base Dispose.
            for (int i = _arrBuffers.Count - 1; i >= 0; i--)
            {
                if (_arrBuffers[i] != null) _arrBuffers[i].Dispose();
            }
            _arrBuffers.Clear();
            base.Dispose();
        }
        #endregion
    }
}
