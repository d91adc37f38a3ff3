/*
 * Runs a clustering of trial data. AddColumn passes a named array of trial values and returns an
 * Int32. Clusters, Iterations, FixedStart, NumberOfStarts and RandomSeed forward settings, Run
 * starts the computation, and ClusterID reads back an Int32 array. Nothing is cached here, so
 * Dispose is not overridden.
 */
using System;

namespace RiskSolver.RSE
{
    internal class XLMClustering : RSEObject
    {
        internal XLMClustering()
            : base(Global.ResourceLocator.CreateXLMClusteringObject())
        {
        }
        internal XLMClustering(Object comClass)
            : base(comClass)
        {
        }

        internal Int32 AddColumn(String Name, Double[] Trials)
        {
            return (Int32)Function("AddColumn", Name, Trials);
        }

        internal Int32 Clusters { get { return (Int32)GetProperty("Clusters"); } set { SetProperty("Clusters", value); } }
        internal Int32 Iterations { get { return (Int32)GetProperty("Iterations"); } set { SetProperty("Iterations", value); } }
        internal bool FixedStart { get { return (Boolean)GetProperty("FixedStart"); } set { SetProperty("FixedStart", value); } }
        internal Int32 NumberOfStarts { get { return (Int32)GetProperty("NumberOfStarts"); } set { SetProperty("NumberOfStarts", value); } }
        internal Int32 RandomSeed { get { return (Int32)GetProperty("RandomSeed"); } set { SetProperty("RandomSeed", value); } }

        internal void Run()
        {
            Procedure("Run");
        }
        internal Int32[] ClusterID
        {
            get 
            {
                // The reply is cast to Int32[], so any other array type throws
                // InvalidCastException.
                return (Int32[])GetProperty("ClusterID");
            }
        }
    }
}
