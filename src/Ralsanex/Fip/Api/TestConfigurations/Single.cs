/*
 * Test configuration set holding exactly one wrapped config. The constructor files that config in
 * the selection slot that matches its connector type. It always makes it the selected config and
 * allows all multi-fiber compatibility.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.TestConfigurations;

namespace Ralsanex.Fip.Api.TestConfigurations
{
    class SingleTestConfigurations : TestConfigurationsBase
    {
        /// <summary>
        /// The base class receives the wrapper's repository, so the wrapper must be non-null.
        /// </summary>
        public SingleTestConfigurations(TestConfigWrapper testConfig): base(testConfig.TestConfigRepository)
        {
            TestConfigs = new List<Models.Tests.ITestConfig> { testConfig };
            // Single fiber is checked before the transceiver and multi-fiber cases. A connector
            // matching none of them fills no specific slot, but SelectedTestConfig is still set.
            if (testConfig.Connector == Models.ConnectorType.SingleFiber)
            {
                SingleFiberSelectedTestConfig = testConfig;
            }
            else if (testConfig.Connector == Models.ConnectorType.SingleFiberTransceiver12f)
            {
                TransceiverSelectedTestConfig = testConfig;
            }
            else if(testConfig.Connector.IsMf())
            {
                MultiFiberSelectedTestConfig = testConfig;
            }
            SelectedTestConfig = testConfig;
            MfCompatibility = MfCompatibility.All;
        }
    }
}
