using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels
{
	/// <summary>
	/// Observer of the current test, called by the tests subject each time the current test changes.
	/// </summary>
	public interface ITestsObserver : IObserver<FipTest>
	{
	}
}
