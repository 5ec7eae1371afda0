using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// This enum defines all the various reason no Continuity/Polarity Check can be done 
    /// </summary>
    public enum NoContinuityAndPolarityError
    {
        /// <summary>
        /// None means the check can be done.
        /// </summary>
        None,
        ProbeNotSupported,
        BadFiberArrangement,
        CaptureInProgress,
    }

    /// <summary>
    /// Fiber type for the TestConfigurationDialog Spinner control.
    /// </summary>
    public enum UiFiberType
    {
        SingleMode,
        SingleModeAPC,
        MultiMode,
        MultiModeAPC,
        /// <summary>
        /// The aliases share the values of the first four, so SmUpc == SingleMode. A switch cannot
        /// list both an alias and its target as cases.
        /// </summary>
        SmUpc = SingleMode,
        UpcMultimode = MultiMode,
        ApcMultiMode = MultiModeAPC
    }

}
