/*
 * Declares how distributions are grouped in lists, plus plain structs that describe a
 * distribution, a group and a subgroup by name, key, order and resource strings.
 */
using System;

namespace RiskSolver.Distributions
{
    public enum DistGrouping
    {
        ByUsage = 1,
        ByType = 2,
        ByTypeCustom = 3,
        ByTypeCustom2 = 4,
    }

    /// <summary>
    /// These are mutable structs, so a copy taken from a list or array is independent: changing it
    /// leaves the stored element as it was.
    /// </summary>
    internal struct DistDescription
    {
        public string Name;
        public int Order;
        /// <summary>
        /// Uses the engine's Distribution_Type numbering.
        /// </summary>
        public RiskSolver.RSE.Distribution_Type Type;
        public string ImageResource;
        public string DescrResource;
        public string Description;
        public string ActionTag;
        public bool Enabled;
    }

    internal struct DistGroup
    {
        public string Name;
        public string Key;
        public int Order;
        public string ImageResource;
        public string DescrResource;
    }

    internal struct DistSubGroup
    {
        public string Name;
        public string Key;
        public int Order;
        public string Tag;
        public int RowSize;
    }
}
