/*
 * Extends the navigable MPO measure image with two additions: a dark translucent overlay shown
 * while the view model waits for its first results, and an analysis progress view pinned near the
 * top right. When the waiting flag changes, the main thread either invalidates the main content
 * while the overlay shows, or refreshes content for the selected index once it hides.
 */
using FipMobile.UiNew.Pages;
using FipMobile.Ui.Utilities;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
  class AnalysisNavigableMpoMeasureImageView : NavigableMpoMeasureImageView
  {
    private readonly View _captureInProgressOverlayView;
    private readonly AnalysisProgressView _analysisProgressView;

    public AnalysisNavigableMpoMeasureImageView(ViewFactory viewFactory, SelectableMpoConnectorViewModel viewModel) : base(viewModel)
    {
      // The overlay ignores input, so touches still reach the image beneath it.
      _captureInProgressOverlayView = new BoxView()
      {
        BackgroundColor = Color.FromRgba(0,0,0, 0.85),
        InputTransparent = true
      };
      _captureInProgressOverlayView.SetBinding(IsVisibleProperty, "IsWaitingFirstResults");

      var captureInProgressOverlayView = new RatioContentView(_captureInProgressOverlayView);
      Children.Add(captureInProgressOverlayView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

      // Phones give the progress view 60% of the width, and larger devices 45%. Its height stays
      // 57 units, placed 3 units from the top.
      var horizontalRatio = Device.Idiom == TargetIdiom.Phone ? 0.6 : 0.45;
      _analysisProgressView = viewFactory.Get<AnalysisProgressView>();
      Children.Add(_analysisProgressView, new Rectangle(0.97, 3, horizontalRatio, 57), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
    }

    protected override void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.ViewModelOnPropertyChanged(sender, e);
      if (e.PropertyName == "IsWaitingFirstResults")
      {
        Device.BeginInvokeOnMainThread(async () =>
        {
          await SetCaptureInProgressOverlay(ViewModel.IsWaitingFirstResults);
        });
      }
    }

    private Task SetCaptureInProgressOverlay(bool showOverlay)
    {
      if (showOverlay)
      {
        InvalidateMainContent();
        return Task.CompletedTask;
      }

      return RefreshContentForSelectedIndex();
    }
  }
}
