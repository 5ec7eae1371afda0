/*
 * Stacks the Mpo connector selector above four test info entries: result, naming, configuration
 * and identification, in that order. Each entry binds its own BindingContext to a property of the
 * TestInfoViewModel, so assigning the view's context hands every entry its sub-model. Activate is
 * the hook a caller uses to redraw the identification rows.
 */
using FipApp.ViewModels;
using FipMobile.UiNew.Mpo;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class TestInfoView : StackLayout
    {
        readonly SelectableMpoConnectorView _mpoConnectorView;

        protected readonly TestResultEntry _resultView;
        protected readonly TestNamingEntry _autonamingView;
        protected readonly TestConfigurationEntry _testConfigView;
        protected readonly TestIdentificationEntry _identificationView;

        public TestInfoView(TestInfoViewModel viewModel, Ralsanex.Fip.ViewModels.ViewModels.Mpo.SelectableMpoConnectorViewModel connectorViewModel)
        {
            BackgroundColor = Color.Transparent;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Spacing = 0;

            // create the mpo connector selector
            _mpoConnectorView = new SelectableMpoConnectorView(connectorViewModel);
            Children.Add(_mpoConnectorView);

            // create the content
            // the result view
            _resultView = new TestResultEntry();
            _resultView.SetBinding(BindingContextProperty, TestInfoViewModel.PropertyResult);
            Children.Add(_resultView);

            // the naming view
            _autonamingView = new TestNamingEntry();
            _autonamingView.SetBinding(BindingContextProperty, TestInfoViewModel.PropertyNaming);
            Children.Add(_autonamingView);

            // the configuration view
            _testConfigView = new TestConfigurationEntry();
            _testConfigView.SetBinding(BindingContextProperty, TestInfoViewModel.PropertyConfiguration);
            Children.Add(_testConfigView);

            // the identification view
            _identificationView = new TestIdentificationEntry();
            _identificationView.SetBinding(BindingContextProperty, TestInfoViewModel.PropertyIdentification);
            Children.Add(_identificationView);

            // Assigning the context resolves each entry's binding path, which runs its
            // OnBindingContextChanged with the sub-model.
            BindingContext = viewModel;
        }

       

        public void Activate()
        {
            // Only the identification entry is redrawn here, and it queues the work on the main
            // thread.
            _identificationView.Refresh();
        }

        public void Deactivate()
        {
           
        }
    }
}
