using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.TestConfiguration;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// A test configuration: the zones of the end-face with their pass/fail criteria, and after an analysis its result.
    /// </summary>
    public class AnalysisSetup : AnalysisSetupBase
    {
        /// <summary>
        /// Default colors of the zones on the result image (ARGB): core, cladding, adhesive, contact.
        /// </summary>
        private static readonly uint[] DefaultZoneColors = { 0xFF00C0FF, 0xFF00FF00, 0xFFFFC000, 0xFFFF00FF };

        /// <summary>
        /// A new key is made for each new instance. Clone copies it, so a clone keeps the key of
        /// its source.
        /// </summary>
        public string Key { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }

        public PolishingType PolishingType { get; set; }

        public AnalysisSensitivityMode AnalysisSensitivityMode { get; set; }

        public FipThresholdStandard FipThresholdStandard { get; set; }

        public bool ARCoated { get; set; }

        /// <summary>
        /// True for a configuration that a user imported, false for a factory one.
        /// </summary>
        public bool IsCustom { get; set; }

        public List<Zone> Zones { get; set; } = new List<Zone>();

        public AnalysisResult Result { get; set; }

        /// <summary>
        /// Colors of the result marks (ARGB).
        /// </summary>
        public uint PassColor { get; set; }

        public uint FailColor { get; set; }

        public override object Clone()
        {
            var clone = (AnalysisSetup)base.Clone();
            // The base clone shares the zone list and result; both are replaced so grading the
            // clone leaves this setup untouched.
            clone.Zones = Zones.Select(x => x.Clone()).ToList();
            clone.Result = Result?.Clone();
            return clone;
        }

        /// <summary>
        /// Gives the zones and the verdict marks their default colors.
        /// </summary>
        public void ApplyDefaultColors()
        {
            for (var i = 0; i < Zones.Count; i++)
            {
                // Colors cycle through the four; e.g. a fifth zone gets the core color again.
                Zones[i].Color = DefaultZoneColors[i % DefaultZoneColors.Length];
            }

            PassColor = 0xFF00FF00;
            FailColor = 0xFFFF0000;
        }

        /// <summary>
        /// How the result image is drawn.
        /// </summary>
        public OverlayOptions CreateOverlayOptions()
        {
            // A color of 0 counts as unset and is replaced by white, green or red. Fully
            // transparent black therefore cannot be chosen.
            return new OverlayOptions
            {
                ZoneColors = Zones.Select(x => x.Color == 0 ? 0xFFFFFFFF : x.Color).ToArray(),
                PassColor = PassColor == 0 ? 0xFF00FF00 : PassColor,
                FailColor = FailColor == 0 ? 0xFFFF0000 : FailColor,
            };
        }

        /// <summary>
        /// The configuration as the bytes of a test configuration export file.
        /// </summary>
        public byte[] GetBytes()
        {
            using (var stream = new MemoryStream())
            {
                new TestConfigExportFile(new List<AnalysisSetup> { this }).Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Grades imperfections found on an image: each one is counted in the zone its distance from the fiber
        /// center falls in, and the setup passes when every zone does.
        /// </summary>
        /// <param name="result">The analysis result (fiber center and scale must be set).</param>
        /// <param name="defects">Defects found, positioned in pixels, sized in micrometers.</param>
        /// <param name="scratches">Scratches found.</param>
        public bool Evaluate(AnalysisResult result, IEnumerable<Defect> defects, IEnumerable<Scratch> scratches)
        {
            // The result is kept even when it carries an error, and its verdict is then set to
            // fail.
            Result = result;
            if (result.AnalysisError != default(AnalysisError))
            {
                result.Pass = false;
                return false;
            }

            // Lists, so the inputs are read once even though every zone filters them again.
            var defectList = defects.ToList();
            var scratchList = scratches.ToList();
            var pass = true;
            foreach (var zone in Zones)
            {
                // The non-short-circuit &= grades every zone, so each criterion's results are
                // refreshed even after a failure.
                pass &= zone.Evaluate(
                    defectList.Where(x => IsInZone(zone, result, x.X, x.Y)),
                    scratchList.Where(x => IsInZone(zone, result, (x.X + x.EndX) / 2, (x.Y + x.EndY) / 2)));
            }

            result.Pass = pass;
            return pass;
        }

        private static bool IsInZone(Zone zone, AnalysisResult result, double x, double y)
        {
            var dx = x - result.FiberCenter.X;
            var dy = y - result.FiberCenter.Y;
            // Distance is doubled into a diameter in micrometers, to match the zone limits; e.g.
            // 10 px from center at 0.5 µm/px gives 10 µm.
            var diameter = 2 * Math.Sqrt((dx * dx) + (dy * dy)) * result.MicrometerPerPixel;
            // Inner limit inclusive, outer exclusive, so a point on a shared boundary counts in
            // one zone only.
            return diameter >= zone.InternalDiameter && diameter < zone.ExternalDiameter;
        }
    }
}
