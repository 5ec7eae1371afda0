/*
 * Converts Verdict values to a nullable boolean and to localized display text.
 */
using Resource = Ralsanex.Fip.Resources.Properties.Fip.Resources;

namespace Ralsanex.Fip.Models.Measures
{
	public static class VerdictExtensions
	{
		public static bool? ToNullableVerdict(this Verdict verdict)
		{
			switch (verdict)
			{
				case Verdict.Pass:
					return true;
				case Verdict.Fail:
					return false;
				// Unknown and any other value map to null.
				default:
					return null;
			}
		}

		public static string AsString(this Verdict verdict)
		{
			switch (verdict)
			{
				case Verdict.Pass:
					return Resource.Pass;
				case Verdict.Fail:
					return Resource.Fail;
				case Verdict.Unknown:
					return Resource.Unknown;
				// Any value other than Pass, Fail or Unknown gives an empty string.
				default:
					return string.Empty;
			}
		}
	}
}
