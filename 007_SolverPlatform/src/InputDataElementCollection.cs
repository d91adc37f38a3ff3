/*
 * Holds a back-reference to its owning InputData, set once when constructed.
 */
namespace SolverPlatform
{
	public sealed class InputDataElementCollection
	{
		internal InputData m_pInput;

		internal InputDataElementCollection(InputData pInput)
		{
			this.m_pInput = pInput;
		}
	}
}
