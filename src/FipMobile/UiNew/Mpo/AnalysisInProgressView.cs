/*
 * Progress overlay whose text is the localized analysis-in-progress resource string.
 */
using Xamarin.Forms;
using FipMobile.Ui.Controls;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile.UiNew.Mpo
{
  public class AnalysisInProgressView : ProgressOverlayView
  {
    public AnalysisInProgressView()
    {
      Text = Resources.AnalysisInProgress;
    }
  }
}
