/*
 * Holds one shared list of SetupConfiguration entries. Each entry pairs one of the eleven
 * AnalysisSetupFactory keys with the name AnalysisSetupFactory.Create gives that key, and
 * GetDefault returns that same instance on every call.
 */
using System.Collections.Generic;

namespace Ralsanex.Fip.Models.TestConfiguration
{
    /// <summary>
    /// The factory test configurations of the application.
    /// </summary>
    public class ClientConfigurationFactory
    {
        /// <summary>
        /// Built once, on first use of the class. The names are written out again here, so a name
        /// changed in AnalysisSetupFactory.Create is not picked up.
        /// </summary>
        private static readonly ClientConfigurationFactory _default = new ClientConfigurationFactory(new List<SetupConfiguration>
        {
            new SetupConfiguration(AnalysisSetupFactory.SingleFiberSingleModeKey, "SF SM PC"),
            new SetupConfiguration(AnalysisSetupFactory.SingleFiberSingleModeApcKey, "SF SM APC"),
            new SetupConfiguration(AnalysisSetupFactory.SingleFiberMultimodeKey, "SF MM PC"),
            new SetupConfiguration(AnalysisSetupFactory.TransceiverSingleModeKey, "Transceiver SM"),
            new SetupConfiguration(AnalysisSetupFactory.TransceiverSingleModeApcKey, "Transceiver SM APC / MM"),
            new SetupConfiguration(AnalysisSetupFactory.MultiFiberSingleModeKey, "MF SM PC"),
            new SetupConfiguration(AnalysisSetupFactory.MultiFiberSingleModeApcKey, "MF SM APC"),
            new SetupConfiguration(AnalysisSetupFactory.MultiFiberMultimodeKey, "MF MM PC"),
            new SetupConfiguration(AnalysisSetupFactory.MultiFiberTransceiverSingleModeKey, "MF Transceiver SM"),
            new SetupConfiguration(AnalysisSetupFactory.MultiFiberTransceiverSingleModeApcKey, "MF Transceiver SM APC"),
            new SetupConfiguration(AnalysisSetupFactory.MultiFiberTransceiverMultimodeKey, "MF Transceiver MM"),
        });

        public ClientConfigurationFactory(List<SetupConfiguration> factoryConfigurations)
        {
            // Keeps the caller's list itself rather than a copy, so later changes to that list
            // show through FactoryConfigurations.
            FactoryConfigurations = factoryConfigurations;
        }

        public List<SetupConfiguration> FactoryConfigurations { get; }

        public static ClientConfigurationFactory GetDefault()
        {
            // Every caller gets the same object and list, so an entry added or removed by one
            // caller is seen by all of them.
            return _default;
        }
    }
}
