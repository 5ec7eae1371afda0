/*
 * Creates test objects: GeTest resolves any FipTest subtype from the container passed in.
 * CreateTestFlowTest builds a TestFlowTest with the ".cmax2" extension, unless
 * CreateTestFlowTestOverride is set. In that case the delegate receives the same arguments and
 * builds the test instead.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;

namespace Ralsanex.Fip.Models.Tests
{
    public class FipTestFactory : Factory
    {
        public FipTestFactory(IIoc kernel) : base(kernel)
        {
        }

        public TTest GeTest<TTest>() where TTest : FipTest
        {
            return Kernel.Get<TTest>();
        }

        public delegate TestFlowTest TestFlowTestCtor(string id, ICmaxMeasure measure, FipTestState state, string testName, TestConfigurationsBase testConfigurations, IFileService fileService);

        /// <summary>
        /// When set, this replaces the default constructor call, so a different TestFlowTest can be
        /// supplied.
        /// </summary>
        public TestFlowTestCtor CreateTestFlowTestOverride { get; set; }

        public TestFlowTest CreateTestFlowTest(string id, ICmaxMeasure measure, FipTestState state, string testName, TestConfigurationsBase testConfigurations, IFileService fileService)
        {
            if (this.CreateTestFlowTestOverride != null)
                return this.CreateTestFlowTestOverride(id, measure, state, testName, testConfigurations, fileService);

            return new TestFlowTest(id, measure, state, ".cmax2", testName, testConfigurations, fileService);
        }
    }
}
