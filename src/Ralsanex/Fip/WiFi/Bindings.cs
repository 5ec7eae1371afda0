/*
 * Registers ActionFactory and the WiFi probe action types with an IIoc container, each bound to
 * its own concrete class. ActionFactory and most action groups use BindToSelfAsSingleton, while
 * the connect group uses plain BindToSelf. CommandProcessor then asks ActionFactory for these
 * types by class, either once in its constructor or on each command. Define only records bindings
 * and returns nothing.
 */
using Ralsanex.Fip.Api.Fip.WiFi.Probe.Properties;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.WiFi.Probe.Buffer;
using Ralsanex.Fip.WiFi.Probe.Connect;
using Ralsanex.Fip.WiFi.Probe.LiveVideo;
using Ralsanex.Fip.WiFi.Probe.Mpo;
using Ralsanex.Fip.WiFi.Probe.Properties;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.WiFi
{
    public static class Bindings
    {
        /// <summary>
        /// Every binding is to self, so each action is requested by its concrete type, which
        /// matches how CommandProcessor calls ActionFactory.Get&lt;T&gt; with concrete action
        /// classes.
        /// </summary>
        public static void Define(IIoc ioc)
        {
            // factory
            ioc.BindToSelfAsSingleton<ActionFactory>();

            // probe - connect actions
            ioc.BindToSelf<ConnectAction>();
            // These use BindToSelf rather than the singleton variant. CommandProcessor asks the
            // factory for them on each command instead of keeping a reference.
            ioc.BindToSelf<DisconnectAction>();
            ioc.BindToSelf<GetOptionsAction>();
            ioc.BindToSelf<SetOptionsAction>();
            ioc.BindToSelf<FirmwareUpdateAction>();
            ioc.BindToSelf<FirmwareUpdateProcessAction>();
            ioc.BindToSelf<SetInputBufferAction>();
            ioc.BindToSelf<SetInputBufferSizeAction>();
            ioc.BindToSelf<AutonomousAction>();

            // probe - live video actions
            ioc.BindToSelfAsSingleton<LiveVideoAction>();

            // probe - connect actions - singleton
            ioc.BindToSelfAsSingleton<HeartbeatAction>();

            // probe - extension unit actions - singleton
            ioc.BindToSelfAsSingleton<SamplingAction>();
            // Both actions in this group are fetched once by CommandProcessor's constructor and
            // kept for its lifetime; every extension-unit setting is sent through
            // SetExtensionUnitAction.
            ioc.BindToSelfAsSingleton<SetExtensionUnitAction>();

            // probe - analysis actions - singleton
            ioc.BindToSelfAsSingleton<TestConfigProcessAction>();
            ioc.BindToSelfAsSingleton<CaptureProcessAction>();
            ioc.BindToSelfAsSingleton<GetImageStatusAction>();
            ioc.BindToSelfAsSingleton<StartAnalysisAction>();
            ioc.BindToSelfAsSingleton<StartImageAction>();

            // probe - buffer actions - singleton
            ioc.BindToSelfAsSingleton<GetBufferAction>();
            ioc.BindToSelfAsSingleton<GetBufferSizeAction>();
            
            // probe - MPO actions - singleton
            ioc.BindToSelfAsSingleton<MpoCaptureProcessAction>();
            // MpoCaptureProcessAction serves all three MPO capture commands in CommandProcessor.
            ioc.BindToSelfAsSingleton<CaptureLeftAction>();
            ioc.BindToSelfAsSingleton<CaptureMiddleAction>();
            ioc.BindToSelfAsSingleton<CaptureRightAction>();
            ioc.BindToSelfAsSingleton<GetCaptureSensorStatusAction>();
            ioc.BindToSelfAsSingleton<GetLeftMpoImageAction>();
            ioc.BindToSelfAsSingleton<GetMiddleMpoImageAction>();
            ioc.BindToSelfAsSingleton<GetRightMpoImageAction>();
            ioc.BindToSelfAsSingleton<GetSourceImageAction>();
            ioc.BindToSelfAsSingleton<GetLeftFiberPosAction>();
            ioc.BindToSelfAsSingleton<GetMiddleFiberPosAction>();
            ioc.BindToSelfAsSingleton<GetRightFiberPosAction>();
            ioc.BindToSelfAsSingleton<GetFiberStatusAction>();
            ioc.BindToSelfAsSingleton<GetFinalFiberLines>();
            ioc.BindToSelfAsSingleton<GetFiberLinesAndPolarity>();

            // Polarity analysis
            ioc.BindToSelfAsSingleton<SetPolarityAnalysisAction>();

            // ARCoated analysis
            ioc.BindToSelfAsSingleton<SetARCoatedAction>();

            // Start Stop Stream
            ioc.BindToSelfAsSingleton<StartStreamAction>();
            // CommandProcessor fetches these for StartStream and StopStream and copies their ack
            // flags back to the caller.
            ioc.BindToSelfAsSingleton<StopStreamAction>();

            // firmware validator
            ioc.BindToSelfAsSingleton<WiFiFirmwareValidatorBase>();
        }
    }
}
