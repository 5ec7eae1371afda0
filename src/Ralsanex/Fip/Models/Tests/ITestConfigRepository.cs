using Ralsanex.Fip.Models.Fip;
using System.Collections.Generic;

namespace Ralsanex.Fip.Models.Tests
{
    /// <summary>
    /// Holds one selected config per workflow plus SelectedTestConfig. It also holds
    /// current-workflow values (tip, key orientation, polarity, analysis flags) that can be set
    /// apart from any selected config. LoadTestConfigs can return null, so check its result before
    /// assigning it to TestConfigs.
    /// </summary>
    public interface ITestConfigRepository
    {
        /// <summary>
        /// Collection of test configs in the repository.
        /// </summary>
        List<ITestConfig> TestConfigs { get; set; }

        /// <summary>
        /// Current selected test config for SINGLE FIBER.
        /// </summary>
        ITestConfig SingleFiberSelectedTestConfig { get; set; }

        /// <summary>
        /// Current selected test config for TRANSCEIVER.
        /// </summary>
        ITestConfig TransceiverSelectedTestConfig { get; set; }

        /// <summary>
        /// Separate selection slot, apart from SingleFiberSelectedTestConfig and
        /// TransceiverSelectedTestConfig.
        /// </summary>
        ITestConfig MultiFiberSelectedTestConfig { get; set; }

        /// <summary>
        /// Its own selection slot, distinct from MultiFiberSelectedTestConfig and
        /// TransceiverSelectedTestConfig.
        /// </summary>
        ITestConfig MfTransceiverSelectedTestConfig { get; set; }
        /// <summary>
        /// Current selected test config.
        /// </summary>
        ITestConfig SelectedTestConfig { get; set; }

        /// <summary>
        /// Dictionary of Selected Test Config Key for Mf and TRP
        /// </summary>
        Dictionary<string, string> SelectedTestConfigKeys { get; set; }

        /// <summary>
        /// Current Connector SubType.
        /// </summary>
        ConnectorSubType ConnectorSubType { get; set; }

        /// <summary>
        /// Current Tip type.
        /// </summary>
        Tip Tip { get; set; }

        /// <summary>
        /// Current key orientation of the workflow.
        /// </summary>
        bool KeyOrientation { get; set; }

        /// <summary>
        /// Current Fiber Arrangement (Single Fiber/Multi Fiber/Ribbon).
        /// </summary>
        FiberArrangement FiberArrangement { get; set; }

        /// <summary>
        /// Current expected polarity of the workflow.
        /// </summary>
        Polarity PolarityExpected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether current workflow has analysis enabled for Polarity.
        /// </summary>
        bool PolarityAnalysis { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether current workflow has analysis enabled for Continuity.
        /// </summary>
        bool ContinuityAnalysis { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether current workflow has analysis enabled for Inspection.
        /// </summary>
        bool InspectionAnalysis { get; set; }

        /// <summary>
        /// Saves the current component of the repository.
        /// </summary>
        void Save();

        /// <summary>
        /// Loads test configs from the specified file path.
        /// </summary>
        /// <param name="filePath">
        /// The path of the file to load from.
        /// </param>
        /// <returns>
        /// List of the test configurations loaded from the file if successful otherwise null.
        /// </returns>
        List<ITestConfig> LoadTestConfigs(string filePath);
    }
}
