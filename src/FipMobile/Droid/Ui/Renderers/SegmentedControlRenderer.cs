/*
 * Renders a SegmentedControl as an Android RadioGroup with one inflated RadioButton per segment of
 * the control's view model. Each button is wrapped in MyRadioButton, which picks a first, middle
 * or last background, mirrors the segment's text, enabled state and colors, and resyncs when the
 * segment's update counter changes. The renderer rebuilds every button when the view model is
 * replaced, checks the button at the view model's selected index, and reports a user selection
 * back through ChangeSelectedSegment. Subscriptions to the element, the view model and the
 * segments are removed on element change, on rebuild and in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using FipMobile.Ui.Base;
using Ralsanex.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FipMobile.ViewModels.Ui;
using RadioButton = Android.Widget.RadioButton;

namespace FipMobile.Droid.Ui.Renderers
{
    partial class SegmentedControlRenderer : ViewRenderer<SegmentedControl, RadioGroup>
    {
        private sealed partial class MyRadioButton: Java.Lang.Object
        {
            /// <summary>
            /// The control supplies the colors and the line limit; the segment supplies the text,
            /// enabled state and selected state.
            /// </summary>
            private SegmentedControl _control;
            private SegmentedViewModel _viewModel;
            private SegmentedViewModel.Segment _segment;

            public RadioButton Button { get; private set; }

            public MyRadioButton(RadioButton button, SegmentedControl control, SegmentedViewModel.Segment segment)
            {
                Button = button;
                // Zero width with weight 1 makes all buttons share the group's width equally.
                Button.LayoutParameters = new RadioGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.0f);
                _control = control;
                _viewModel = _control.ViewModel;
                _segment = segment;
                var drawNormal = Resource.Drawable.SegmentedControlButtonNormal;
                // The first segment gets the first background and the last gets the last; a model
                // with a single segment gets the first background, because that comparison runs
                // first.
                if (_segment == _viewModel.GetSegments().First())
                {
                    drawNormal = Resource.Drawable.SegmentedControlButtonFirst;
                }
                else if (_segment == _viewModel.GetSegments().Last())
                {
                    drawNormal = Resource.Drawable.SegmentedControlButtonLast;
                }
                Button.SetBackgroundResource(drawNormal);
                Synchronize();
                // Subscribed after the initial Synchronize; Cleanup removes it.
                _segment.PropertyChanged += SegmentOnPropertyChanged;
            }

            /// <summary>
            /// A second call returns early because _segment is already null; Button and _control
            /// are kept.
            /// </summary>
            public void Cleanup()
            {
                if (_segment == null)
                {
                    return;
                }
                _segment.PropertyChanged -= SegmentOnPropertyChanged;
                _segment = null;
                _viewModel = null;
            }

            /// <summary>
            /// Called on construction, on segment updates and on view-model update-count changes.
            /// SetSingleLine runs last, so each sync leaves the button limited to one line.
            /// </summary>
            public void Synchronize()
            {
                Button.Text = _segment.Text;
                Button.Enabled = _segment.Enabled;
                SetupColors();
                Button.SetSingleLine();
            }

            private void SegmentOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Only the update-count property triggers a resync; other property names are
                // ignored.
                if (e.PropertyName == SegmentedViewModel.Segment.PropertyUpdateCount)
                {
                    Synchronize();
                }
            }

            /// <summary>
            /// Disabled takes priority over selected, and selected over normal: a disabled but
            /// selected segment gets DisabledColor.
            /// </summary>
            private void RefreshTextColor()
            {
                if (!_segment.Enabled)
                {
                    Button.SetTextColor(_control.DisabledColor.ToAndroid());
                    return;
                }

                if (_segment.Selected)
                {
                    Button.SetTextColor(_control.SecondaryColor.ToAndroid());
                    return;
                }
                Button.SetTextColor(_control.PrimaryColor.ToAndroid());
            }

            /// <summary>
            /// Before layout (Width 0) up to 99 lines are allowed; after layout the control's
            /// SetMaxLines value applies.
            /// </summary>
            public void SetMaxLines()
            {
                if (Button.Width == 0)
                {
                    Button.SetMaxLines(99);
                    return;
                }
                Button.SetMaxLines(_control.SetMaxLines);
            }
        }

        private SegmentedViewModel _viewModel;
        /// <summary>
        /// One wrapper per segment, in segment order, so SelectedSegmentIndex indexes this list
        /// directly.
        /// </summary>
        private readonly List<MyRadioButton> _radioButtons = new List<MyRadioButton>();

        public SegmentedControlRenderer(Context context) : base(context)
        {
        }


        /// <summary>
        /// View model and segment handlers are removed before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            foreach (var button in _radioButtons)
            {
                button.Cleanup();
            }
            _radioButtons.Clear();

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SegmentedControl> e)
        {
            base.OnElementChanged(e);

            // Detaching removes only the element and CheckedChange handlers; the buttons stay
            // until AssociateNativeControl or Dispose.
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= ElementOnPropertyChanged;
                var control = Control;
                if (control != null)
                {
                    control.CheckedChange -= ControlOnCheckedChange;
                }
              }

            if (e.NewElement != null)
            {
                // The RadioGroup is created once and reused for later elements.
                if (Control == null)
                {
                    var control = CreateNativeControlInternal();
                    SetNativeControl(control);
                }

                AssociateNativeControl(e.NewElement);
                e.NewElement.PropertyChanged += ElementOnPropertyChanged;
                // CheckedChange is subscribed after AssociateNativeControl, so the Check made
                // during the first association is not reported to the view model.
                Control.CheckedChange += ControlOnCheckedChange;
            }
        }

        private void ElementOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A color change recolors the existing buttons without rebuilding them.
            if (e.PropertyName == SegmentedControl.PropertyPrimaryColor.PropertyName ||
                e.PropertyName == SegmentedControl.PropertySecondaryColor.PropertyName ||
                e.PropertyName == SegmentedControl.PropertyDisabledColor.PropertyName)
            {
                foreach (var button in _radioButtons)
                {
                    button.SetupColors();
                }
                return;
            }
            // A new view model rebuilds every button.
            if (e.PropertyName == SegmentedControl.PropertyViewModel.PropertyName)
            {
                AssociateNativeControl(Element);
                return;
            }
            if (e.PropertyName == SegmentedControl.PropertySetMaxLines.PropertyName)
            {
                foreach (var button in _radioButtons)
                {
                    button.SetMaxLines();
                }
            }
        }

        private RadioGroup CreateNativeControlInternal()
        {
            var context = RunningDevice.Current.GetAppContext<Context>();
            var li = LayoutInflater.From(context);
            // Inflated without a parent; SetNativeControl attaches it.
            var radioGroup = (RadioGroup) li.Inflate(Resource.Layout.segmented_control, null);
            return radioGroup;
        }

        /// <summary>
        /// Order: unhook the old model, clean up and drop the wrappers, remove the views, then
        /// build new ones. A null view model leaves the group empty and unsubscribed.
        /// </summary>
        private void AssociateNativeControl(SegmentedControl segmentedControl)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }
            foreach (var button in _radioButtons)
            {
                button.Cleanup();
            }
            _radioButtons.Clear();
            Control.RemoveAllViews();

            _viewModel = segmentedControl.ViewModel;
            if (_viewModel == null)
            {
                return;
            }
            var context = RunningDevice.Current.GetAppContext<Context>();
            var li = LayoutInflater.From(context);
            foreach (var segment in _viewModel.GetSegments())
            {
                // The Tag holds the wrapper, so FindViewWithTag can map a wrapper back to its
                // view.
                var button = (RadioButton) li.Inflate(Resource.Layout.segmented_control_button, null);
                var myButton = new MyRadioButton(button, segmentedControl, segment);
                _radioButtons.Add(myButton);
                button.Tag = myButton;
                Control.AddView(button);
            }

            // Initial sync and check run before subscribing to the view model.
            ViewModelOnUpdateCountChanged();

            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SegmentedViewModel.PropertyUpdateCount)
            {
                ViewModelOnUpdateCountChanged();
            }
        }

        private void ControlOnCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            var radioGroup = sender as RadioGroup;
            // An id of −1 means no button is checked, so there is nothing to report.
            if (radioGroup == null || radioGroup.CheckedRadioButtonId == -1 || _viewModel == null)
            {
                return;
            }
            var selectedId = radioGroup.CheckedRadioButtonId;
            var selectedRadio = radioGroup.FindViewById(selectedId);
            // Children were added in segment order, so the child index equals the segment index.
            var selectedIndex = radioGroup.IndexOfChild(selectedRadio);

            _viewModel.ChangeSelectedSegment(selectedIndex);
        }

        private void ViewModelOnUpdateCountChanged()
        {
            foreach (var button in _radioButtons)
            {
                button.Synchronize();
            }

            if (Control == null || _viewModel == null || _viewModel.SelectedSegmentIndex < 0)
            {
                return;
            }

            // SelectedSegmentIndex must be less than the number of segments; a larger value throws
            // from the list indexer.
            var selectedRadioButton = _radioButtons[_viewModel.SelectedSegmentIndex];
            var selectedView = Control.FindViewWithTag(selectedRadioButton);
            var selectedId = selectedView.Id;

            // When CheckedChange is subscribed, Check raises it, and the index is sent back to the
            // view model.
            Control.Check(selectedId);
        }
    }
}
