/*
 * A progress overlay whose text is set to the MpoCaptureDoNotMoveTip resource string.
 */
using Ralsanex.Fip.Resources.Properties;

namespace FipMobile.UiNew.Mpo
{
    using Fip = Ralsanex.Fip.Resources.Properties.Fip;

    public class CaptureInProgressOverlayView : ProgressOverlayView
    {
        public CaptureInProgressOverlayView()
        {
            Text = Fip.Resources.MpoCaptureDoNotMoveTip;
        }
    }
}
