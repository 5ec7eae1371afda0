/*
 * Resolves test configuration sets from the IoC kernel, with a shortcut for the set that mirrors
 * the whole repository.
 */
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.TestConfigurations
{
    public class TestConfigurationsFactory : Mvvm.Factory, ITestConfigurationsFactory
    {
        public TestConfigurationsFactory(Mvvm.IIoc kernel) : base(kernel)
        {
        }

        public TConfiguration GetConfiguration<TConfiguration>() where TConfiguration: TestConfigurationsBase
        {
            // Whether each call gives a new instance or a shared one depends on how the kernel
            // binds the type.
            return Kernel.Get<TConfiguration>();
        }

        public TestConfigurationsBase GetAllTestConfigurations()
		{
            return GetConfiguration<AllTestConfigurations>();
        }
    }
}
