using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.Models
{
    /// <summary>
    /// Observes the change of the current test.
    /// </summary>
    public interface ITestsObserver : IObserver<FipTest>
    {
    }
}
