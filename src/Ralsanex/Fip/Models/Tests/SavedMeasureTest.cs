using Ralsanex.Fip.Models.Measures;

namespace Ralsanex.Fip.Models.Tests
{
    public class SavedMeasureTest : FipTest
    {
        /// <summary>
        /// Built for a measure that already exists, so the test starts as HaveResult and Saved.
        /// </summary>
        public SavedMeasureTest(ICmaxMeasure measure) : base(measure)
        {
        }

        protected SavedMeasureTest(ICmaxMeasure measure, FipTestState state) : base(measure, state)
        {
        }
    }
}
