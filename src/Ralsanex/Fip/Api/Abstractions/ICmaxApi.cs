/*
 * One entry point exposing the container, the device API and the analyzer API.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Abstractions
{
    public interface ICmaxApi
    {
        IIoc Container { get; }
        IFipApi Fip { get; }
        IAnalyzerApi Analyzer { get; }
    }
}
