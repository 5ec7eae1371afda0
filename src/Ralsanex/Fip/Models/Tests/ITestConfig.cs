using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Models.Tests
{
    /// <summary>
    /// Only Connector, ConnectorSub, Tip, Hidden, UserImported and PolarityAndContinuityCompatible
    /// have setters. Every other member, Key included, is read-only through this interface, so a
    /// config cannot be re-keyed or have its analysis setup changed here. Clone a config before
    /// editing it so the original is left as it was.
    /// </summary>
    public interface ITestConfig
    {
        /// <summary>
        /// Unique Id for the test Configuration.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Name of the test configuration.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Cladding diameter of the test configuration.
        /// </summary>
        int Cladding { get; }

        /// <summary>
        /// Mode (Single Mode/Multi Mode) of the test configuration.
        /// </summary>
        FiberType Mode { get; }

        /// <summary>
        /// Polish type (APC/PC) of the test configuration.
        /// </summary>
        PolishingType Polish { get; }

        /// <summary>
        /// Read-only through this interface, like Cladding, Mode and Polish.
        /// </summary>
        bool ARCoated { get; }

        /// <summary>
        /// FIP Threshold Standard (IEC/Corning).
        /// </summary>
        FipThresholdStandard FipThresholdStandard { get; }

        /// <summary>
        /// Analysis Sensitivity Mode (A+..C).
        /// </summary>
        AnalysisSensitivityMode Sensitivity { get; }

        /// <summary>
        /// The Connector type of the test configuration (SC/FC/LC).
        /// </summary>
        ConnectorType Connector { get; set; }

        /// <summary>
        /// Connector Subtype of the test configuration (SC-Flat/FC-Key 1/FC-Key 2 etc.).
        /// </summary>
        ConnectorSubType ConnectorSub { get; set; }

        /// <summary>
        /// Tip adapter type of the test configuration (None, UCI, ConnectorLess etc.).
        /// </summary>
        Tip Tip { get; set; }

        /// <summary>
        /// Hides the test configuration from the list of configurations. A hidden test configuration cannot be selected for analysis.
        /// </summary>
        bool Hidden { get; set; }

        /// <summary>
        /// Indicates if the test configuration is imported from a legacy micrometric type test configuration.
        /// </summary>
        bool UserImported { get; set; }

        /// <summary>
        /// Indicates if the test configuration is imported from a legacy micrometric type test configuration.
        /// </summary>
        bool IsLegacyMicrometric { get; }

        /// <summary>
        /// One of Single/Triple/Ribbon.
        /// </summary>
        FiberArrangement FiberArrangement { get; }

        /// <summary>
        /// Indicates if the key of the test configuration faces up.
        /// </summary>
        bool IsKeyUp { get; }

        /// <summary>
        /// The expected polarity of the test configuration (A/B/C).
        /// </summary>
        Polarity PolarityExpected { get; }

        /// <summary>
        /// Indicates if the test configuration includes an analysis for Polarity.
        /// </summary>
        bool PolarityAnalysis { get; }

        /// <summary>
        /// Indicates if the test configuration includes an analysis for Continuity.
        /// </summary>
        bool ContinuityAnalysis { get; }

        /// <summary>
        /// Indicates if the test configuration includes an analysis for Inspection.
        /// </summary>
        bool InspectionAnalysis { get; }

        /// <summary>
        /// Indicates if the Polarity Analysis Enabled has the same value as the Continuity Analysis Enabled.
        /// </summary>
        /// <remarks>
        /// This is only applicable for multimode FC-K2 only as Micrometric FIPs only synchronize Continuity and Polarity
        /// analysis together.
        /// </remarks>
        bool PolarityAndContinuityCompatible { get; set; }

        /// <summary>
        /// Gets the encoded bytes that represent the configuration.
        /// </summary>
        /// <returns>
        /// Encoded bytes that represent the configuration.
        /// </returns>
        byte[] GetBytes();

        /// <summary>
        /// Creates a deep clone of the configuration.
        /// </summary>
        /// <returns>
        /// A clone of the configuration.
        /// </returns>
        ITestConfig Clone();

        /// <summary>
        /// Creates a deep clone of the configuration while retaining the repository parent component.
        /// </summary>
        /// <returns>
        /// A clone of the configuration while retaining the repository parent component.
        /// </returns>
        ITestConfig CloneWithRepository();

        /// <summary>
        /// Checks if the test config has the same Analysis setup.
        /// </summary>
        /// <param name="newTestConfig">new test config to be compared</param>
        /// <returns>bool/>.</returns>
        bool IsSameAnalysisSetup(ITestConfig newTestConfig);
    }
}
