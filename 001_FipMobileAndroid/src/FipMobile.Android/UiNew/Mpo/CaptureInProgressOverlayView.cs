using Ralsanex.Fip.Resources.Properties;

namespace FipMobile.UiNew.Mpo
{
    public class CaptureInProgressOverlayView : ProgressOverlayView
    {
        public CaptureInProgressOverlayView()
        {
            Text = Fip.Resources.MpoCaptureDoNotMoveTip;
        }
    }
}
