/*
 * Converts a FiberType and PolishingType pair into the combined UiFiberType and back, and produces
 * its display text from resources.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Ralsanex.Fip.Resources;

namespace Ralsanex.Fip.ViewModels.ViewModels
{
	public static class Extensions
	{
		public static UiFiberType ToUiFiberType(this FiberType fiberType, PolishingType polishingType)
		{
			// Any FiberType other than MultiMode maps to a single-mode value. Only ApcPolishing
			// yields an APC variant.
			if (fiberType == FiberType.MultiMode)
			{
				if (polishingType == PolishingType.ApcPolishing)
					return UiFiberType.MultiModeAPC;

				return UiFiberType.MultiMode;
			}
			else
			{
				if (polishingType == PolishingType.ApcPolishing )
					return UiFiberType.SingleModeAPC;

				return UiFiberType.SingleMode;
			}
		}

		public static UiFiberType ToUiFiberType(this PolishingType polishingType, FiberType fiberType)
		{
			return fiberType.ToUiFiberType(polishingType);
		}

		/// <summary>
		/// APC variants reuse the base resource text with " APC" appended. Any other value falls
		/// back to the not-defined text.
		/// </summary>
		public static string AsString(this UiFiberType fiberType)
		{
			switch(fiberType)
			{
				case UiFiberType.SingleMode :
					return Resources.Properties.Base.Resources.FiberTypeSingleMode;

				case UiFiberType.SingleModeAPC:
					return Resources.Properties.Base.Resources.FiberTypeSingleMode + " APC";

				case UiFiberType.MultiMode:
					return Resources.Properties.Base.Resources.FiberTypeMultiMode;

				case UiFiberType.MultiModeAPC:
					return Resources.Properties.Base.Resources.FiberTypeMultiMode + " APC";

				default:
					return Resources.Properties.Base.Resources.FiberTypeNotDefined;
			}
		}

		/// <summary>
		/// Polish and Mode split a UiFiberType back into its parts. For example, MultiModeAPC gives
		/// ApcPolishing and MultiMode, and ToUiFiberType then rebuilds MultiModeAPC. Any value
		/// other than the two APC ones yields UpcPolishing, and anything not multimode yields
		/// SingleMode.
		/// </summary>
		public static PolishingType Polish(this UiFiberType uiTipType)
		{
			return uiTipType == UiFiberType.SingleModeAPC || uiTipType == UiFiberType.MultiModeAPC ? PolishingType.ApcPolishing : PolishingType.UpcPolishing;
		}
		public static FiberType Mode(this UiFiberType uiTipType)
		{
			return uiTipType == UiFiberType.MultiModeAPC || uiTipType == UiFiberType.MultiMode ? FiberType.MultiMode : FiberType.SingleMode;
		}
	}
}
