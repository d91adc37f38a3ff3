/*
 * One model parameter of a calculator; Value is what the engine holds for it (a boxed double for
 * a number), and throws SolverException when the model has no such parameter.
 */
namespace SolverPlatform.DAG
{
	public sealed class ModelParam
	{
		private JSONCalculator m_pCalculator;
		private string m_strName;

		internal ModelParam(JSONCalculator pCalculator, string strName)
		{
			this.m_pCalculator = pCalculator;
			this.m_strName = strName;
		}

		public string Name
		{
			get
			{
				return this.m_strName;
			}
		}

		public unsafe object Value
		{
			get
			{
				object value;
				SolverException.Check(Module1.JSONCalculator_Param(this.m_pCalculator.InternalObject(), this.m_strName, out value));
				return value;
			}
		}
	}
}
