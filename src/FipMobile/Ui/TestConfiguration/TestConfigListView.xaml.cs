/*
 * A list of test configurations that exposes a read-only IsEditing property and forwards item taps
 * to the bound view model. IsEditing follows the view model's IsEditing only when the context is
 * the filtered list view model. It is refreshed whenever that view model reports the change.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;

namespace FipMobile.Ui.TestConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestConfigListView : ListView
    {
        public static readonly BindableProperty IsEditingProperty = BindableProperty.Create(
            "IsEditing",
            typeof(bool),
            typeof(TestConfigListView),
            false);

        private TestConfigurationListViewModel _viewModel;

        public TestConfigListView()
        {
           InitializeComponent();
        }

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            private set { SetValue(IsEditingProperty, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Unsubscribes from the previous view model, so it stops updating this view and no
            // longer holds a reference to it after the context changes.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            _viewModel = BindingContext as TestConfigurationListViewModel;
            RefreshIsEditingValue();

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TestConfigurationFilteredListViewModel.IsEditingPropertyName)
            {
                RefreshIsEditingValue();
            }
        }

        private void RefreshIsEditingValue()
        {
            var testConfigurationList = _viewModel as TestConfigurationFilteredListViewModel;
            // False for a null context or for any list view model other than the filtered one.
            IsEditing = testConfigurationList != null && testConfigurationList.IsEditing;
        }

        private void ListViewOnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (_viewModel == null)
            {
                return;
            }

            // Items of another type arrive as null.
            _viewModel.ChangeSelectedTestConfig(e.Item as TestConfigViewModel2);
        }
    }
}
