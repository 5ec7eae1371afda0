/*
 * Empty abstract base class with only a protected parameterless constructor, so it can only be
 * instantiated through a subclass.
 */
namespace Ralsanex.Fip.Models.Fip
{
    public abstract class AnalysisProviderBase
    {
        protected AnalysisProviderBase()
        {

        }
    }
}
