/*
 * Builds the built-in AnalysisSetup objects. The public Create compares a key against eleven fixed
 * keys without regard to letter case, and each key picks a display name and a connector, fiber and
 * polish choice. The private Create turns that choice into four concentric zones with size
 * criteria. Only the fiber type changes the zones: single-mode gets a core up to 25 that tolerates
 * nothing, and multimode a core up to 65 that allows a few small flaws; connector and polish are
 * only stored on the setup. CreateZone copies each criterion array into new lists, and Criterion
 * scales sizes given in micrometers to meters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.TestConfiguration
{
    /// <summary>
    /// Builds the factory test configurations: IEC 61300-3-35 style zones and criteria for single-mode
    /// and multimode fibers, PC and APC polish, single-fiber, transceiver and multi-fiber connectors.
    /// Sizes of the criteria are in meters.
    /// </summary>
    public static class AnalysisSetupFactory
    {
        /// <summary>
        /// Keys are compared after ToUpperInvariant, so the lower-case and upper-case spellings
        /// here behave alike; ClientConfigurationFactory lists the same eleven keys with the same
        /// names.
        /// </summary>
        public const string SingleFiberSingleModeKey = "1770a891-5e04-47b0-9328-4ad0d7b7dc2e";
        public const string SingleFiberSingleModeApcKey = "587acc0b-8a14-4071-9e1c-4119f77f5937";
        public const string SingleFiberMultimodeKey = "0c819e13-092e-4ec0-b021-3af82d762558";
        public const string TransceiverSingleModeKey = "2E9E3A57-6CCC-411E-9549-B017D2E249DA";
        public const string TransceiverSingleModeApcKey = "A894A0EC-0C9E-4ADB-A8CA-022CA37FA6DF";
        public const string MultiFiberSingleModeKey = "B09AA07A-75CE-4AC4-A359-99E68937A193";
        public const string MultiFiberSingleModeApcKey = "39B9DA44-0F67-43D1-9E81-1F2D007D6E5C";
        public const string MultiFiberMultimodeKey = "4EF6EB82-550B-4B4B-9B27-FED22010FDF1";
        public const string MultiFiberTransceiverSingleModeKey = "0ABFEE5E-4BAD-4B79-B2EC-D20709878548";
        public const string MultiFiberTransceiverSingleModeApcKey = "90EC2EC5-1D37-4F39-B602-C6E625D035FB";
        public const string MultiFiberTransceiverMultimodeKey = "66087D1A-AA82-4330-B7E8-173CA95F1B3B";

        /// <summary>
        /// Criterion multiplies its micrometer arguments by this factor; for example 3 becomes 3e-6
        /// meters.
        /// </summary>
        private const double Micrometer = 1e-6;
        /// <summary>
        /// Infinity stays infinite after scaling, so a criterion with this upper bound covers every
        /// size above its minimum.
        /// </summary>
        private const double Infinity = double.PositiveInfinity;
        /// <summary>
        /// Tolerance count used where a size range allows any number of imperfections.
        /// </summary>
        private const int Unlimited = int.MaxValue;

        /// <summary>
        /// The factory configuration of a key; an unknown key is an error.
        /// </summary>
        public static AnalysisSetup Create(string key)
        {
            // A null key makes the switch value null, which matches no case and ends in the
            // ArgumentException below. Because each case upper-cases its constant, a key in any
            // letter case matches, and the key is passed on unchanged, so the setup keeps the
            // caller's spelling.
            switch (key?.ToUpperInvariant())
            {
                case var k when k == SingleFiberSingleModeKey.ToUpperInvariant():
                    return Create(key, "SF SM PC", ConnectorType.SingleFiber, FiberType.SingleMode, PolishingType.Pc);
                case var k when k == SingleFiberSingleModeApcKey.ToUpperInvariant():
                    return Create(key, "SF SM APC", ConnectorType.SingleFiber, FiberType.SingleMode, PolishingType.Apc);
                case var k when k == SingleFiberMultimodeKey.ToUpperInvariant():
                    return Create(key, "SF MM PC", ConnectorType.SingleFiber, FiberType.MultiMode, PolishingType.Pc);
                case var k when k == TransceiverSingleModeKey.ToUpperInvariant():
                    return Create(key, "Transceiver SM", ConnectorType.Transceiver, FiberType.SingleMode, PolishingType.Pc);
                case var k when k == TransceiverSingleModeApcKey.ToUpperInvariant():
                    // The name also mentions multimode, but the fiber type passed is SingleMode,
                    // so this setup gets the single-mode core zone.
                    return Create(key, "Transceiver SM APC / MM", ConnectorType.Transceiver, FiberType.SingleMode, PolishingType.Apc);
                case var k when k == MultiFiberSingleModeKey.ToUpperInvariant():
                    return Create(key, "MF SM PC", ConnectorType.MTP, FiberType.SingleMode, PolishingType.Pc);
                case var k when k == MultiFiberSingleModeApcKey.ToUpperInvariant():
                    return Create(key, "MF SM APC", ConnectorType.MTP, FiberType.SingleMode, PolishingType.Apc);
                case var k when k == MultiFiberMultimodeKey.ToUpperInvariant():
                    return Create(key, "MF MM PC", ConnectorType.MTP, FiberType.MultiMode, PolishingType.Pc);
                case var k when k == MultiFiberTransceiverSingleModeKey.ToUpperInvariant():
                    return Create(key, "MF Transceiver SM", ConnectorType.MultiFiberTransceiver, FiberType.SingleMode, PolishingType.Pc);
                case var k when k == MultiFiberTransceiverSingleModeApcKey.ToUpperInvariant():
                    return Create(key, "MF Transceiver SM APC", ConnectorType.MultiFiberTransceiver, FiberType.SingleMode, PolishingType.Apc);
                case var k when k == MultiFiberTransceiverMultimodeKey.ToUpperInvariant():
                    return Create(key, "MF Transceiver MM", ConnectorType.MultiFiberTransceiver, FiberType.MultiMode, PolishingType.Pc);
                default:
                    throw new ArgumentException("Unknown factory test configuration: " + key, nameof(key));
            }
        }

        /// <summary>
        /// Fills a non-custom setup with cladding size 125 and adds four zones in the order Core,
        /// Cladding, Adhesive, Contact; the indexes used further down depend on that order.
        /// </summary>
        private static AnalysisSetup Create(string key, string name, ConnectorType connector, FiberType fiber, PolishingType polish)
        {
            var singleMode = fiber == FiberType.SingleMode;
            var setup = new AnalysisSetup
            {
                Key = key,
                Name = name,
                ConnectorType = connector,
                FiberType = fiber,
                PolishingType = polish,
                CladdingSize = 125,
                IsCustom = false,
            };

            // Core (A): single-mode tolerates nothing; multimode a few small flaws.
            var coreDiameter = singleMode ? 25 : 65;
            // Zone diameters are passed as plain numbers, while criteria sizes go through
            // Criterion into meters. For example, the multimode Criterion<Defect>(0, 3, 4) becomes
            // the range 0 to 3e-6 m with a count of 4, and the ranges 3 to 5 and 5 up have a count
            // of 0.
            setup.Zones.Add(CreateZone("Core", "A", 0, coreDiameter,
                singleMode
                    ? new[] { Criterion<Defect>(0, Infinity, 0) }
                    : new[] { Criterion<Defect>(0, 3, 4), Criterion<Defect>(3, 5, 0), Criterion<Defect>(5, Infinity, 0) },
                singleMode
                    ? new[] { Criterion<Scratch>(0, Infinity, 0) }
                    : new[] { Criterion<Scratch>(0, 3, Unlimited), Criterion<Scratch>(3, Infinity, 0) }));

            // Cladding (B).
            setup.Zones.Add(CreateZone("Cladding", "B", coreDiameter, 115,
                new[] { Criterion<Defect>(0, 2, Unlimited), Criterion<Defect>(2, 5, 5), Criterion<Defect>(5, Infinity, 0) },
                new[] { Criterion<Scratch>(0, 3, Unlimited), Criterion<Scratch>(3, Infinity, 0) }));

            // Adhesive (C): not graded.
            setup.Zones.Add(CreateZone("Adhesive", "C", 115, 135,
                new[] { Criterion<Defect>(0, Infinity, Unlimited) },
                new[] { Criterion<Scratch>(0, Infinity, Unlimited) }));

            // Contact (D): no large defect.
            setup.Zones.Add(CreateZone("Contact", "D", 135, 250,
                new[] { Criterion<Defect>(0, 10, Unlimited), Criterion<Defect>(10, Infinity, 0) },
                new[] { Criterion<Scratch>(0, Infinity, Unlimited) }));
            // Indexes 2 and 3 are the Adhesive and Contact zones when Zones holds only the four
            // added above; moving an Add call shifts which zone these lines switch off.
            setup.Zones[2].IsDefectsAnalysisActive = false;
            setup.Zones[2].IsScratchesAnalysisActive = false;
            // Contact keeps its defect criteria active, so a defect of 10 or more still counts
            // there, but its scratch criteria are switched off.
            setup.Zones[3].IsScratchesAnalysisActive = false;

            // Called once all four zones are in place, so every zone added here is covered by it.
            setup.ApplyDefaultColors();
            return setup;
        }

        /// <summary>
        /// New lists are built from the arrays, so each zone owns its own criteria lists and adding
        /// to one does not touch the arrays.
        /// </summary>
        private static Zone CreateZone(string name, string letter, double internalDiameter, double externalDiameter, Criterion<Defect>[] defects, Criterion<Scratch>[] scratches)
        {
            return new Zone
            {
                Name = name,
                AbreviatedName = letter,
                InternalDiameter = internalDiameter,
                ExternalDiameter = externalDiameter,
                DefectsCriteria = new List<Criterion<Defect>>(defects),
                ScratchesCriteria = new List<Criterion<Scratch>>(scratches),
            };
        }

        /// <summary>
        /// Generic over the imperfection kind. For example, Criterion&lt;Defect&gt;(2, 5, 5) yields
        /// a criterion from 2e-6 to 5e-6 meters with a count of 5; the count passes through
        /// unscaled.
        /// </summary>
        private static Criterion<T> Criterion<T>(double minimumMicrometers, double maximumMicrometers, int toleranceCount) where T : Imperfection
        {
            return new Criterion<T>(minimumMicrometers * Micrometer, maximumMicrometers * Micrometer, toleranceCount);
        }
    }

    /// <summary>
    /// Unit conversions of the analysis setup.
    /// </summary>
    public static class AnalysisSetupExtensions
    {
        /// <summary>
        /// A size in meters as micrometers ("2.5").
        /// </summary>
        public static string ConvertToMicroMeter(double meters)
        {
            // Scales meters by 1e6 and keeps at most one decimal in the current culture: 2.5e-6
            // gives "2.5", or "2,5" under a French culture, and 3.14e-6 gives "3.1".
            return (meters * 1e6).ToString("0.#", CultureInfo.CurrentCulture);
        }
    }
}
