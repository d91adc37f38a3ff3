/*
 * Read-only record of eight integer license limits, passed in once by the internal constructor and
 * each returned unchanged by its matching property.
 */
namespace SolverPlatform
{
	public sealed class LicenseLimit
	{
		/// <summary>
		/// None of these fields is written after construction, so an instance does not change once
		/// built.
		/// </summary>
		private int m_nVarDecision;
		private int m_nFcnConstraint;
		private int m_nVarInteger;
		private int m_nVarUncertain;
		private int m_nFcnUncertain;
		private int m_nCorrelation;
		private int m_nSimulation;
		private int m_nTrial;

		/// <summary>
		/// Arguments map in order onto VarDecisionLimit, FcnConstraintLimit, VarIntegerLimit,
		/// VarUncertainLimit, FcnUncertainLimit, CorrelationLimit, SimulationLimit and TrialLimit;
		/// no range check is made, so zero or negative values come back as given.
		/// </summary>
		internal LicenseLimit(int nVarDecision, int nFcnConstraint, int nVarInteger, int nVarUncertain, int nFcnUncertain, int nCorrelation, int nSimulation, int nTrial)
		{
			this.m_nVarDecision = nVarDecision;
			this.m_nFcnConstraint = nFcnConstraint;
			this.m_nVarInteger = nVarInteger;
			this.m_nVarUncertain = nVarUncertain;
			this.m_nFcnUncertain = nFcnUncertain;
			this.m_nCorrelation = nCorrelation;
			this.m_nSimulation = nSimulation;
			this.m_nTrial = nTrial;
		}

		public int VarDecisionLimit
		{
			get
			{
				return this.m_nVarDecision;
			}
		}

		public int FcnConstraintLimit
		{
			get
			{
				return this.m_nFcnConstraint;
			}
		}

		public int VarIntegerLimit
		{
			get
			{
				return this.m_nVarInteger;
			}
		}

		public int VarUncertainLimit
		{
			get
			{
				return this.m_nVarUncertain;
			}
		}

		public int FcnUncertainLimit
		{
			get
			{
				return this.m_nFcnUncertain;
			}
		}

		public int CorrelationLimit
		{
			get
			{
				return this.m_nCorrelation;
			}
		}

		public int SimulationLimit
		{
			get
			{
				return this.m_nSimulation;
			}
		}

		public int TrialLimit
		{
			get
			{
				return this.m_nTrial;
			}
		}
	}
}
