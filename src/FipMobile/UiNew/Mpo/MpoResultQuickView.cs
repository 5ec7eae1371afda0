/*
 * Shows one fiber's number and a discontinuity icon on a background coloured by its analysis
 * state, hiding itself when the fiber is Free or absent. Binding-context and view-model changes
 * queue update actions, and each batch runs on the main thread between a slide-up fade-out and a
 * slide-back fade-in. A one-slot semaphore lets only one animation cycle run, so later actions
 * join the running cycle. View-model reads share a lock with the binding-context swap.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FipMobile.Ui;
using Ralsanex.Fip;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    public class MpoResultQuickView : ContentView
    {
        private FiberMeasureViewModel _viewModel;

        private readonly Image _continuityImage;
        private readonly Label _fiberIndexLabel;
        private readonly StackLayout _layout;

        /// <summary>
        /// Guards _viewModel during the swap in OnBindingContextChanged and in every
        /// GetViewModelValue read.
        /// </summary>
        private readonly object _viewModelLock = new object();
        private readonly SemaphoreSlim _animationSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Pending update actions, drained first-in first-out by each animation cycle.
        /// </summary>
        private readonly Queue<System.Action> _animationUpdateStack = new Queue<System.Action>();

        public MpoResultQuickView()
        {
            Padding = new Thickness(3);

            _fiberIndexLabel = new Label
            {
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };


            _continuityImage = new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_status_discontinuity.png",
            };

            _layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                WidthRequest = 80,
                Padding = new Thickness(3, 3)
            };

            _layout.Children.Add(_fiberIndexLabel);
            _layout.Children.Add(_continuityImage);

            Content = _layout;

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Detaches from the old view model, takes the new context if it is a FiberMeasureViewModel
        /// (null otherwise), queues status, index and continuity updates, then attaches. With no
        /// view model the defaults hide the view and the icon.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            lock (_viewModelLock)
            {
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                }

                _viewModel = BindingContext as FiberMeasureViewModel;

                AnimateResultStatusChange(UpdateResultStatus);
                AnimateResultStatusChange(UpdateIndexLabel);
                AnimateResultStatusChange(UpdateContinuityStatus);

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only State and InspectionResult refresh colour and icon; the fiber number is set only on
        /// binding-context change.
        /// </summary>
        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FiberMeasureViewModel.State) || e.PropertyName == nameof(FiberMeasureViewModel.InspectionResult))
            {
                AnimateResultStatusChange(UpdateResultStatus);
                AnimateResultStatusChange(UpdateContinuityStatus);
            }
        }

        /// <summary>
        /// Returns defaultValue when there is no view model.
        /// </summary>
        private T GetViewModelValue<T>(System.Func<FiberMeasureViewModel, T> getvalue, T defaultValue)
        {
            lock (_viewModelLock)
            {
                if (_viewModel == null)
                {
                    return defaultValue;
                }

                return getvalue(_viewModel);
            }
        }

        private void UpdateIndexLabel()
        {
            if (_viewModel == null)
            {
                return;
            }

            var value = GetViewModelValue(x => x.FiberNumber.ToString(), _fiberIndexLabel.Text);
            _fiberIndexLabel.Text = value;
        }

        /// <summary>
        /// ColorForStatus gives transparent for Free fibers, which also hides the view.
        /// </summary>
        private void UpdateResultStatus()
        {
            var inspectionResult = GetViewModelValue(x => x.InspectionResult, InspectionResult.None);

            BackgroundColor = ColorForStatus();

            IsVisible = BackgroundColor != Color.Transparent;
        }

        private void UpdateContinuityStatus()
        {
            var continuity = GetViewModelValue(x => x.ContinuityResult, Continuity.NotAnalyzed);

            _continuityImage.IsVisible = continuity == Continuity.Discontinuity;
        }

        /// <summary>
        /// Enqueues on the main thread before starting a cycle, so an action queued while a cycle
        /// runs is not lost: its drain loop or follow-up call picks it up.
        /// </summary>
        private void AnimateResultStatusChange(System.Action updateContentFunc, uint animationTime = 200)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _animationUpdateStack.Enqueue(updateContentFunc);
                await AnimateResultStatusChange(_animationUpdateStack, animationTime);
            });
        }

        /// <summary>
        /// Returns at once if the semaphore is taken. Otherwise slides up half the height while
        /// fading out, runs every queued action, slides back and fades in, releases, and starts
        /// another cycle if actions arrived during the fade-in. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        private async Task AnimateResultStatusChange(Queue<System.Action> updateActions, uint animationTime = 200)
        {
            try
            {
                if (_animationSemaphore.CurrentCount <= 0)
                {
                    return;
                }

                await _animationSemaphore.WaitAsync();

                await Task.WhenAll(this.TranslateTo(0, -Height / 2, animationTime), this.FadeTo(0, animationTime));

                while (updateActions.Count > 0)
                {
                    var updateAction = updateActions.Dequeue();
                    updateAction();
                }

                await Task.WhenAll(this.TranslateTo(0, 0, animationTime), this.FadeTo(1, animationTime));

                _animationSemaphore.Release();

                if (updateActions.Count > 0)
                {
                    await AnimateResultStatusChange(updateActions);
                }
            }
            catch (System.Exception e)
            {
                Log.LogException(this, e);
            }
        }

        /// <summary>
        /// Free is transparent; InAnalysis uses the in-analysis colour; a Selected fiber with
        /// InAnalysis set keeps the current background; otherwise GlobalFiberResult picks pass or
        /// fail, and no result gives the not-analysed colour, all at alpha 0.9.
        /// </summary>
        private Color ColorForStatus()
        {
            var state = GetViewModelValue(x => x.State, FiberState.Free);
            var status = GetViewModelValue(x => x.GlobalFiberResult, (bool?) null);
            var inAnalysis = GetViewModelValue(x => x.InAnalysis, false);

            if (state == FiberState.Free)
            {
                return Color.Transparent;
            }

            if (state == FiberState.InAnalysis)
            {
                return Color.FromRgba(Styles.InAnalysisColor.R, Styles.InAnalysisColor.G, Styles.InAnalysisColor.B, 0.9);
            }

            if (state == FiberState.Selected && inAnalysis)
            {
                return BackgroundColor;
            }

            if (status.HasValue)
            {
                return status.Value ? Color.FromRgba(Styles.PassColor.R, Styles.PassColor.G, Styles.PassColor.B, 0.9) : Color.FromRgba(Styles.FailColor.R, Styles.FailColor.G, Styles.FailColor.B, 0.9);
            }

            return Color.FromRgba(Styles.NotAnalysedColor.R, Styles.NotAnalysedColor.G, Styles.NotAnalysedColor.B, 0.9);
        }
    }
}
