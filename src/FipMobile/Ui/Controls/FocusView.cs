/*
 * Mirrors the focus quality and focus level of a FocusViewModel that is passed in at construction,
 * rather than taken from the binding context. The constructor copies the starting values. Each
 * time the view model reports its update counter, UpdateFocusValues runs on the main thread,
 * refreshes both values and then increments a bindable UpdateCount. Only UpdateCount raises a
 * bindable change, so it tells observers that FocusType and FocusLevel may have changed.
 */
using System.ComponentModel;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls
{
    internal class FocusView : View
    {
        public static readonly BindableProperty PropertyUpdateCount =
            BindableProperty.CreateAttached(nameof(UpdateCount), typeof(int), typeof(FocusView), 0);

        private readonly FocusViewModel _viewModel;

        public FocusView(FocusViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            FocusType = _viewModel.FocusQuality;
            FocusLevel = _viewModel.FocusLevel;
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == FocusViewModel.PropertyUpdateCount)
            {
                Device.BeginInvokeOnMainThread(UpdateFocusValues);
            }
        }

        /// <summary>
        /// Virtual so that subclasses can refresh extra values first, before UpdateCount tells
        /// observers about the change.
        /// </summary>
        protected virtual void UpdateFocusValues()
        {
            FocusType = _viewModel.FocusQuality;
            FocusLevel = _viewModel.FocusLevel;

            // Incremented last, so observers that react to the counter already see the new
            // FocusType and FocusLevel.
            UpdateCount++;
        }

        /// <summary>
        /// A plain property with no change notification of its own; watch UpdateCount to learn when
        /// it has been refreshed.
        /// </summary>
        public FocusLikeliness FocusType { get; private set; }

        public int FocusLevel { get; private set; }

        public int UpdateCount
        {
            get => (int) GetValue(PropertyUpdateCount);
            private set => SetValue(PropertyUpdateCount, value);
        }
    }
}
