/*
 * Wraps the engine's license object. It reads and sets the licensed product type, reads the status
 * text and the active product, sets or triggers activation, and reports whether a restart is
 * needed. The parameterless constructor creates a new license object through the resource locator.
 */
namespace RiskSolver.RSE
{
	internal class SolverLicense : RSEObject
	{
		internal SolverLicense()
			:
			base(Global.ResourceLocator.CreateSolverLicenseObject())
		{
		}
		internal SolverLicense(object comClass)
			: base(comClass)
		{
		}

		internal SOLVER_PRODUCT LicType
		{
			get
			{
				return (SOLVER_PRODUCT)(int)this.GetProperty("LicType");
			}
			set
			{
				this.SetProperty("LicType", (int)value);
			}
		}

		internal string StatusString
		{
			get
			{
				return (string)this.GetProperty("StatusString");
			}
		}

		internal bool Active
		{
			get
			{
				return (bool)this.GetProperty("Active");
			}
			set
			{
				this.SetProperty("Active", value);
			}
		}

		internal SOLVER_PRODUCT ActiveProduct
		{
			get
			{
				return (SOLVER_PRODUCT)(int)this.GetProperty("ActiveProduct");
			}
		}

		internal void Activate()
		{
			this.Procedure("Activate");
		}

		internal bool NeedRestart
		{
			get
			{
				return (bool)this.GetProperty("NeedRestart");
			}
		}
	}
}
