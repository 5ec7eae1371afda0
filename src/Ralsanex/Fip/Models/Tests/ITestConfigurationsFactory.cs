/*
 * Returns test configurations, either one TestConfigurationsBase subtype chosen by the generic
 * argument or all of them together.
 */
namespace Ralsanex.Fip.Models.Tests
{
    public interface ITestConfigurationsFactory
    {
        TConfiguration GetConfiguration<TConfiguration>() where TConfiguration : TestConfigurationsBase;

        TestConfigurationsBase GetAllTestConfigurations();
    }
}
