/*
 * Single-fiber live video layout with no additions. Its constructor takes controls before buttons
 * and swaps them when passing them to the base.
 */
using FipMobile.Ui.Controls.LiveVideo;
using FipMobile.Ui.Utilities;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;

namespace FipMobile.UiNew.LiveVideo
{
  internal class SingleFiberLiveVideoView : FiberLiveVideoView
  {

    public SingleFiberLiveVideoView(LiveVideoView liveVideoView, ProbeControlsView probeControlsView, ProbeCaptureButtonView probeButtonsView) : base(liveVideoView, probeButtonsView, probeControlsView)
    {
    }
  }
}
