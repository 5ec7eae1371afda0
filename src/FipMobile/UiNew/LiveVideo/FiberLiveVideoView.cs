/*
 * LiveVideoView follows its bound LiveVideoViewModel and exposes the native image reference of
 * each new live frame through LiveVideoImage, raising a property change for listeners.
 * FiberLiveVideoView stacks that video view full-size in an absolute layout and binds it to the
 * view model's live video. It places capture buttons at the lower left while probe controls are
 * hidden. Optional probe controls go across the top and are scaled down to fit the layout's
 * height. Disposing detaches the size handler.
 */
using FipMobile.Ui.Controls.LiveVideo;
using FipMobile.Ui.Utilities;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using System;
using Xamarin.Forms;

namespace FipMobile.UiNew.LiveVideo
{
  internal class LiveVideoView : View
  {
    private LiveVideoViewModel _viewModel;
    private object _nativeImage;

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();

      // Unsubscribing from the previous view model keeps a replaced binding context from still
      // pushing frames into this view.
      if (_viewModel != null)
      {
        _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
      }

      _viewModel = BindingContext as LiveVideoViewModel;

      if (_viewModel != null)
      {
        _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
      }
    }

    private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == LiveVideoViewModel.PropertyLiveVideoImage)
      {
        // A null frame clears the native image instead of dereferencing Reference.
        if (_viewModel.LiveVideoImage == null)
        {
          LiveVideoImage = null;
        }
        else
        {
          LiveVideoImage = _viewModel.LiveVideoImage.Reference;
        }
      }
    }


    public Ralsanex.Fip.Images.DrawingContextBase DrawingContext { get; set; }

    public object LiveVideoImage
    {
      get
      {
        return _nativeImage;
      }
      set
      {
        // Exceptions raised by property-change handlers are logged instead of being propagated
        // back to the view model.
        try
        {
          _nativeImage = value;
          this.OnPropertyChanged("LiveVideoImage");
        }
        catch(Exception e)
        {
          Ralsanex.Mvvm.Log.LogException(this, e);
        }
      }
     }
  }
  internal abstract class FiberLiveVideoView : AbsoluteLayout, IDisposable
  {
    protected bool _disposed;

    protected LiveVideoView LiveVideoView { get; private set; }
    protected ProbeControlsView ProbeControlsView { get; private set; }

    protected FiberLiveVideoView(LiveVideoView liveVideoView, ProbeCaptureButtonView probeButtonsView,
                                 ProbeControlsView probeControlsView)
    {
      LiveVideoView = liveVideoView;
      ProbeControlsView = probeControlsView;

      if (ProbeControlsView != null)
      {
        ProbeControlsView.SizeChanged += ProbeControlsView_SizeChanged;
      }

      // The video view's binding context comes from the parent's live video property, which runs
      // OnBindingContextChanged above.
      liveVideoView.SetBinding(View.BindingContextProperty, ProbeViewModel.PropertyLiveVideo);

      Children.Add(liveVideoView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

      // Capture buttons show only while probe controls are not displayed.
      probeButtonsView.SetBinding(IsVisibleProperty, ProbeViewModel.PropertyDisplayProbeControls, BindingMode.Default, new InverseBoolConverter());
      Children.Add(probeButtonsView, new Rectangle(0.01, 0.99, AutoSize, AutoSize),
                   AbsoluteLayoutFlags.PositionProportional);

      if (ProbeControlsView != null)
      {
        Children.Add(ProbeControlsView, new Rectangle(0, 0, 1, AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      // A second call returns at once, and only the managed-dispose path unhooks the size handler.
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        if (ProbeControlsView != null)
        {
          ProbeControlsView.SizeChanged -= ProbeControlsView_SizeChanged;
        }
      }
      _disposed = true;
    }

    public void Dispose()
    {
      Dispose(true);
    }
    private void ProbeControlsView_SizeChanged(object sender, EventArgs e)
    {
      // Shrinks oversized controls to fit. For example, 400-high controls in a 300-high layout get
      // scale 0.75, and smaller controls get 1.
      var scale = ProbeControlsView.Height > this.Height ? this.Height / ProbeControlsView.Height : 1;
      ProbeControlsView.Scale = scale;
    }
  }
}
