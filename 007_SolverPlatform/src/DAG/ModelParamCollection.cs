/*
 * A calculator's model parameters by name (FileFormat and the like), read from the engine.
 */
namespace SolverPlatform.DAG
{
	public sealed class ModelParamCollection
	{
		private JSONCalculator m_pCalculator;

		internal ModelParamCollection(JSONCalculator pCalculator)
		{
			this.m_pCalculator = pCalculator;
		}

		public ModelParam this[string strName]
		{
			get
			{
				return new ModelParam(this.m_pCalculator, strName);
			}
		}
	}
}
