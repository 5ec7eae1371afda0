/*
 * Shows the current test's name as Value, or an empty string while no test is set, and ties the
 * test's Name changes to this entry's Value notification.
 */
using Ralsanex.Fip.Models.Tests;

namespace FipApp.ViewModels
{
    internal class TestNamingViewModel : TestInfoEntryViewModel<string>
    {
        public TestNamingViewModel() : base(Ralsanex.Fip.Resources.Properties.Fip.Resources.MeasurementName)
        {
        }

        protected override void ChainCurrentTestProperties()
        {
            // Unchain removes this link for the previous test before a new test is chained.
            ChainProperty(CurrentTest, FipTest.PropertyName, PropertyValue);
        }

        protected override void UnchainCurrentTestProperties()
        {
            UnchainProperty(CurrentTest, FipTest.PropertyName);
        }

        public override string Value => CurrentTest == null ? string.Empty : CurrentTest.GetTestName();
    }
}
