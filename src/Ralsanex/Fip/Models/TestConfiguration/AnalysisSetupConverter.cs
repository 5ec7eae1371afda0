using System.Linq;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.TestConfiguration
{
    /// <summary>
    /// Keeps the identity of a test configuration through an analysis.
    /// </summary>
    public static class AnalysisSetupConverter
    {
        /// <summary>
        /// Gives the analysed copy of a test configuration back what the analysis does not own (key, name,
        /// connector, fiber, polish, options and the names, visibility and colors of the zones); its results stay.
        /// </summary>
        /// <param name="original">The test configuration that was analysed.</param>
        /// <param name="analysed">The copy that holds the analysis result.</param>
        public static void RestoreFromAnalysis(AnalysisSetup original, AnalysisSetup analysed)
        {
            // Nothing is done when either setup is null or both are the same instance.
            if (original == null || analysed == null || ReferenceEquals(original, analysed))
            {
                return;
            }

            analysed.Key = original.Key;
            analysed.Name = original.Name;
            analysed.IsCustom = original.IsCustom;
            analysed.ConnectorType = original.ConnectorType;
            analysed.ConnectorSubType = original.ConnectorSubType;
            analysed.Tip = original.Tip;
            analysed.FiberType = original.FiberType;
            analysed.CladdingSize = original.CladdingSize;
            analysed.PolishingType = original.PolishingType;
            analysed.ARCoated = original.ARCoated;
            analysed.AnalysisSensitivityMode = original.AnalysisSensitivityMode;
            analysed.FipThresholdStandard = original.FipThresholdStandard;
            analysed.PassColor = original.PassColor;
            analysed.FailColor = original.FailColor;

            // Zip pairs zones by position and stops at the shorter list. Extra zones on either
            // side are left as they are.
            foreach (var pair in original.Zones.Zip(analysed.Zones, (source, target) => new { source, target }))
            {
                // Diameters and criteria of the zones are not copied; the analysed ones stay.
                pair.target.Name = pair.source.Name;
                pair.target.AbreviatedName = pair.source.AbreviatedName;
                pair.target.IsVisible = pair.source.IsVisible;
                pair.target.Color = pair.source.Color;
            }
        }
    }
}
