/*
 * Abstract base for parameters of the next test, keeping the defaults of TestParameters.
 */
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Models.Tests
{
    public abstract class NextTestParameter : TestParameters
    {
        protected NextTestParameter()
            : base()
        {
        }
    }
}
