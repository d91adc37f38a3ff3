/*
 * Keeps only the InputData it belongs to, fixed when it is constructed.
 */
namespace SolverPlatform
{
	public sealed class InputDataValueCollection
	{
		internal InputData m_pInput;

		internal InputDataValueCollection(InputData pInput)
		{
			this.m_pInput = pInput;
		}
	}
}
