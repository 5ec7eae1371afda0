/*
 * Sends the in-progress test's selected configuration to the probe. The command is enabled when an
 * in-progress test has configurations. Execute builds the config through the static GetTestConfig,
 * sends it with the NextTestParameter through the Fip API, and then calls Apply on that parameter.
 * GetTestConfig is public and static and takes the test and connector explicitly.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class ChangeTestConfigCommand : ValidProbeStateCommand
    {
        private readonly TestsSubject _testsSubject;
        private readonly IProbeController _probeController;
        private readonly NextTestParameter _testParameter;

        public ChangeTestConfigCommand(ConnectionInfo connectionInfo, TestsSubject testsSubject, IProbeController probeController, NextTestParameter testParameter) : base(connectionInfo)
        {
            _testsSubject = testsSubject;
            _probeController = probeController;
            _testParameter = testParameter;
        }

        protected override void EnableState()
        {
            // Enabled requires an in-progress test whose TestConfigurations is not null.
            Enabled = GetTestConfigBase() != null;
        }

        public override void Execute(object parameter)
        {
            var testConfig = GetTestConfig();
            CmaxApi.Current.Fip.SetTestConfig(ConnectionInfo.FipHandle, testConfig, _testParameter);
            // Apply runs only after SetTestConfig has returned.
            _testParameter.Apply();
        }

        private TestConfigurationsBase GetTestConfigBase()
        {
            var currentTest = _testsSubject.InProgressTest;
            if (currentTest == null)
                return null;

            return currentTest.TestConfigurations;
        }

        private ITestConfig GetTestConfig()
        {
            // The connector comes from the probe controller, not from the test configuration.
            return GetTestConfig(_testsSubject.InProgressTest, _probeController.Connector);
        }
        
        public static ITestConfig GetTestConfig(FipTest currentTest, ConnectorType connector)
        {
            // Returns null for a null test or missing configurations.
            if (currentTest == null)
                return null;
            
            var configurationsBase = currentTest.TestConfigurations;
            if (configurationsBase == null)
                return null;

            // Connector, connector subtype and tip are written to the object returned by Clone,
            // not to SelectedTestConfig itself.
            var currentTestConfig = configurationsBase.SelectedTestConfig.Clone();
            currentTestConfig.Connector = connector;
            currentTestConfig.ConnectorSub = configurationsBase.SelectedConnectorSubType;
            currentTestConfig.Tip = configurationsBase.SelectedTip;

            return currentTestConfig;
        }
    }
}
