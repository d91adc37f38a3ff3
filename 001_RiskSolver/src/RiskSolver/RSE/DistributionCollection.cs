/*
 * Wraps an engine collection of distributions, such as the results of AutoFitAll or
 * FitMetalogDistAll. It hands out Distribution wrappers that it creates on first access and keeps
 * until it is disposed.
 */
using System;
using System.Collections.Generic;

namespace RiskSolver.RSE
{
    /// <summary>
    /// Summary description for DistributionCollection.
    /// </summary>
    internal class DistributionCollection : RSEObject
    {
        /// <summary>
        /// Holds one cached wrapper per engine item, with null for items not yet read.
        /// </summary>
        private List<Distribution> _Distributions = new List<Distribution>();

        internal DistributionCollection(object comClass) : base(comClass) { }
        internal int Count { get { return (int)GetProperty("Count"); } }
        internal Distribution this[int Index]
        {
            get
            {
                // On first access the cache is sized to the engine's Count with null placeholders,
                // and each slot gets its wrapper the first time it is read. With a Count of 5,
                // reading [2] adds five nulls and builds only the wrapper at slot 2. If Count is 0
                // the list stays empty and any index throws ArgumentOutOfRangeException.
                if (_Distributions.Count == 0)
                {
                    int nCount = Count;
                    for (int i = 0; i < nCount; i++)
                    {
                        _Distributions.Add(null);
                    }
                }
                if (_Distributions[Index] == null)
                {
                    _Distributions[Index] = new Distribution(GetProperty("Item", Index));
                }
                return (_Distributions[Index]);
            }
        }
        /// <summary>
        /// Passes the other collection's raw engine object rather than its wrapper. Merge and Sort
        /// act on the engine collection, and the cache is rebuilt on the next read.
        /// </summary>
        internal void Merge(DistributionCollection col)
        {
            Function("Merge", col._comClass);
            Invalidate();
        }
        internal void Sort(DistFit_SortType nSortType)
        {
            Function("Sort", (int)nSortType);
            Invalidate();
        }
        /// <summary>
        /// Disposes the cached wrappers from last to first, skipping slots that were never read,
        /// then clears the cache.
        /// </summary>
        private void Invalidate()
        {
            for (int i = _Distributions.Count - 1; i >= 0; i--)
            {
                if (_Distributions[i] != null) _Distributions[i].Dispose();
            }
            _Distributions.Clear();
        }
        /// <summary>
        /// Clears the cache before releasing the engine object.
        /// </summary>
        public override void Dispose()
        {
            Invalidate();
            base.Dispose();
        }
    }
}
