/*
 * Plain value records that describe statistic groups, subgroups and single statistics for display.
 * They carry names, keys, sort order, resource names for images and text, and an enabled flag.
 */
using System;
using RiskSolver.RSE;


namespace RiskSolver.Statistics
{
    internal struct StatGroup
    {
        public string Name;
        public string Key;
        public int Order;
        public string ImageResource;
        public string DescrResource;
    }

    internal struct StatSubGroup
    {
        public string Name;
        public string Key;
        public int Order;
    }

    internal struct StatDescription
    {
        public string Name;
        public int Order;
        /// <summary>
        /// Uses Statistics_Type numbering, not SolverSimCube_Type's.
        /// </summary>
        public RSE.Statistics_Type Type;
        public string Function;
        public string ImageResource;
        public string DescrResource;
        public string Description;
        public bool Enabled;
    }
}
