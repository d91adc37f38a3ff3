/*
 * Wraps the engine's constants COM object, either created through Global.ResourceLocator or passed
 * in, and reads PINF and MINF from it as doubles on each access.
 */
using Microsoft.Win32;


namespace RiskSolver.RSE
{
	class Constants : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal Constants() : base(Global.ResourceLocator.CreateConstantsObject()) {}
		internal Constants(object comClass) : base(comClass) {}
		// ------------------- Properties ------------------------------
		internal double PINF { get { return (double)this.GetProperty(strName:"PINF"); } }
		internal double MINF { get { return (double)this.GetProperty(strName:"MINF"); } }
	}
}
