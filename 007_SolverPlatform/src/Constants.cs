/*
 * Plus and minus infinity as the SDK writes them: a bound at or beyond these is no bound.
 */
namespace SolverPlatform
{
	public static class Constants
	{
		public const double PINF = double.PositiveInfinity;
		public const double MINF = double.NegativeInfinity;
	}
}
