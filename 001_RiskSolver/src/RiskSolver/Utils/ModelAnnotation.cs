/*
 * What an export writes beside a model in the report model's RasonModelMetadata annotation: the
 * hash of the exact model text, who exported it and when (UTC, round-trip format).
 */
namespace RiskSolver.Utils {
	public class ModelAnnotation{
		public string modelHash { get; set; }
		public string exportedBy { get; set; }
		public string exportedByUserId { get; set; }
		public string exportedAtUtc { get; set; }
	}
}
