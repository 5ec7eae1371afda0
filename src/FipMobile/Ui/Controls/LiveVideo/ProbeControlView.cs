/*
 * Renders one on/off probe command as a horizontal row of status image, caption and switch, all
 * bound to a FipAutoCommand<bool> supplied as binding context. The caption shows the command text
 * and turns red while the command is in error. The switch writes back to the command's value, and
 * the row hides when the command is not visible. The status image binds instead to a private
 * ControlBinding, which listens to the command and turns its Enabled and Active flags into an
 * integer key for the image dictionary. A new ControlBinding replaces and disposes the old one
 * whenever the command changes.
 */
using System.ComponentModel;
using System.Collections.Generic;
using FFImageLoading.Forms;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Mvvm;
using FipMobile.Ui.Utilities;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.LiveVideo
{
  class ProbeControlView : StackLayout
  {
    readonly View _statusImage;
    FipAutoCommand<bool> _command;
    ControlBinding _controlBinding;

    /// <summary>
    /// images maps the keys 0, 1 and 2 produced by ControlBinding to image sources, and
    /// heightRequest fixes the row height.
    /// </summary>
    public ProbeControlView(Dictionary<int, string> images, int heightRequest)
    {
      Orientation = StackOrientation.Horizontal;
      HeightRequest = heightRequest;
      
      _statusImage = CreateImage(images);
      Children.Add(_statusImage);

      var actionLabel = new Label
      {
          HorizontalOptions = LayoutOptions.StartAndExpand,
          VerticalOptions = LayoutOptions.Center,
          HorizontalTextAlignment = TextAlignment.Start,
          VerticalTextAlignment = TextAlignment.Center,
          TextColor = Color.FromRgb(230, 230, 230)
      };
      actionLabel.SetBinding(Label.TextProperty, ValidStateCommand.PropertyText);
      actionLabel.SetBinding(Label.TextColorProperty, FipAutoCommand.PropertyInError, converter: new BoolToObjectConverter<Color>(Color.Red, Color.FromRgb(230, 230, 230)));

      var labelContainer = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center };
      labelContainer.Children.Add(actionLabel);
      Children.Add(labelContainer);

      var switchView = new Switch { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
      switchView.SetBinding(Switch.IsToggledProperty, FipAutoCommand.PropertyValue, BindingMode.TwoWay);
      Children.Add(switchView);

      // This binding, like those on the label and the switch, resolves against the command through
      // the inherited binding context.
      SetBinding(IsVisibleProperty, FipAutoCommand.PropertyVisible);
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();

      // Checking if it is not the same command
      var command = BindingContext as FipAutoCommand<bool>;
      // This also returns when the context stays null, or stays something other than a
      // FipAutoCommand<bool>, since both cases compare as null.
      if (command == _command)
        return;

      if (_controlBinding != null)
      {
        // Disposing detaches the old binding from the previous command's PropertyChanged event.
        _controlBinding.Dispose();
        _controlBinding = null;
      }

      _command = command;
      // A null command still gets a ControlBinding, which reports key 0.
      _statusImage.BindingContext = _controlBinding = new ControlBinding(_command);
    }

    View CreateImage(Dictionary<int, string> images)
    {
      var statusImage = new CachedImage();
      // The image converter looks up the ImageMapping key in the images dictionary.
      statusImage.SetBinding(CachedImage.SourceProperty, new Binding(nameof(ControlBinding.ImageMapping), converter: new ImageConverter<int>(images)));
      statusImage.HorizontalOptions = LayoutOptions.Start;
      statusImage.VerticalOptions = LayoutOptions.Center;
      statusImage.Opacity = 0.9;
      statusImage.CacheType = FFImageLoading.Cache.CacheType.Memory;
      return statusImage;
    }

    class ControlBinding : NotifierObject
    {
      public const string ImageMappingProperty = nameof(ImageMapping);

      FipAutoCommand<bool> _probeCommand;
      int _imageMapping;

      public ControlBinding(FipAutoCommand<bool> probeCommand)
      {
        _probeCommand = probeCommand;
        SetImageMapping();

        if (_probeCommand != null)
          _probeCommand.PropertyChanged += ProbeCommandOnPropertyChanged;
      }

      void ProbeCommandOnPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        // Only Active and Enabled affect the key, and the update is posted to the main thread
        // because it drives a bound image.
        if (e.PropertyName == FipAutoCommand.PropertyActive || e.PropertyName == ValidStateCommand.PropertyEnabled)
          Device.BeginInvokeOnMainThread(SetImageMapping);
      }

      void SetImageMapping()
      {
        // Key 0 means a missing or disabled command, 1 means enabled but inactive, and 2 means
        // enabled and active.
        if (_probeCommand != null && _probeCommand.Enabled)
          ImageMapping = _probeCommand.Active ? 2 : 1;
        else
          ImageMapping = 0;
      }

      public int ImageMapping
      {
        get => _imageMapping;
        private set => ChangeProperty(ImageMappingProperty, value, ref _imageMapping);
      }

      public override void Dispose()
      {
        if (_probeCommand != null)
        {
          _probeCommand.PropertyChanged -= ProbeCommandOnPropertyChanged;
          _probeCommand = null;
        }

        base.Dispose();
      }
    }
  }
}
