/*
 * Shows the battery level and charging flag of a BatteryViewModel that arrives as the binding
 * context. When the context changes, the view drops its handler from the old view model and
 * attaches it to the new one, so only one view model drives it at a time. It reacts to one change
 * notification, the view model's update counter. It then copies Level and Recharging into two
 * bindable properties on the main thread, where bindings or a renderer can read them.
 */
using System.ComponentModel;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls
{
    internal class BatteryLevelView : AbsoluteLayout
    {
        /// <summary>
        /// Bindable so that bindings and renderers get change notifications, but its setter is
        /// private, so the value comes only from the view model.
        /// </summary>
        public static readonly BindableProperty BatteryLevelProperty =
            BindableProperty.CreateAttached(nameof(BatteryLevel), typeof(int), typeof(BatteryLevelView), 0);

        public static readonly BindableProperty BatteryRechargingProperty =
            BindableProperty.CreateAttached(nameof(BatteryRecharging), typeof(bool), typeof(BatteryLevelView), false);

        private BatteryViewModel _viewModel;

        public BatteryLevelView()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            // A context that is not a BatteryViewModel leaves _viewModel null, and the view then
            // stops updating until a matching context arrives.
            _viewModel = BindingContext as BatteryViewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        public int BatteryLevel
        {
            get { return (int) GetValue(BatteryLevelProperty); }
            private set { SetValue(BatteryLevelProperty, value); }
        }

        public bool BatteryRecharging
        {
            get { return (bool) GetValue(BatteryRechargingProperty); }
            private set { SetValue(BatteryRechargingProperty, value); }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The update counter is the only trigger, so changes to Level or Recharging on their
            // own are never copied until the counter changes.
            if (e.PropertyName == BatteryViewModel.PropertyUpdateCount)
            {
                // View model events may be raised off the UI thread, and SetValue on a bindable
                // property has to run on the main thread.
                Device.BeginInvokeOnMainThread(UpdateBatteryValues);
            }
        }

        private void UpdateBatteryValues()
        {
            BatteryLevel = _viewModel.Level;
            BatteryRecharging = _viewModel.Recharging;
        }
    }
}
