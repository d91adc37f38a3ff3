/*
 * Exposes the engine's collection of solver result cubes and caches one SolverCube wrapper per
 * cube, keyed by the cube's own Index. Repeated integer lookups therefore reuse the same wrapper
 * instead of asking the engine again. Count is always read from the engine, not from the cache.
 */
using System;
using System.Collections.Generic;

namespace RiskSolver.RSE
{
    internal class CubeCollection : RSEObject
    {
        /// <summary>
        /// Cache indexed by SolverCube.Index. Slots never fetched hold null.
        /// </summary>
        List<SolverCube> _arrCubes = new List<SolverCube>();
        internal CubeCollection() : base(Global.ResourceLocator.CreateCubeCollectionObject()) { }

        internal int Count { get { return (int)GetProperty("Count"); } }
        internal void Init(object wkb)
        {
            Procedure("Init", wkb);
        }
        /// <summary>
        /// An int key that hits a filled slot returns the cached wrapper. Any other key goes to the
        /// engine's Item, and the result is stored at the slot given by its reported Index. For
        /// example, a fetched cube with Index 3 in an empty cache pads the list with four nulls and
        /// fills slot 3.
        /// </summary>
        internal SolverCube this[object Index]
        {
            get
            {
                int nIndex = -1;
                if (Index is int)
                {
                    nIndex = (int)Index;
                    if (_arrCubes.Count > nIndex && _arrCubes[nIndex] != null)
                    {
                        return (_arrCubes[nIndex]);
                    }
                }
                SolverCube Cube = new SolverCube(GetProperty("Item", Index));
                nIndex = Cube.Index;
                while (_arrCubes.Count < nIndex + 1)
                {
                    _arrCubes.Add(null);
                }
                _arrCubes[nIndex] = Cube;
                return (Cube);
            }
        }
    }
}
