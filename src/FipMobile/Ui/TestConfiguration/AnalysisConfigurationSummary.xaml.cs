/*
 * Shows a summary of an analysis configuration and, from an event handler, opens an
 * AnalysisConfigurationFilter in a modal page bound to the same view model. Closing the modal
 * through its command first calls Validate on that view model, then runs the base close behaviour.
 */
using FipMobile.Commands;
using FipMobile.Ui.Pages;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Ralsanex.Fip.Resources.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.TestConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalysisConfigurationSummary : ContentView
    {
        public AnalysisConfigurationSummary()
        {
            InitializeComponent();
        }

        public void OpenAnalysisConfigurationEdition(object sender, System.EventArgs e)
        {
            // le view model
            var viewModel = BindingContext as AnalysisConfigurationViewModel;

            // la page
            var filter = new AnalysisConfigurationFilter();
            var page = new ContentPage
            {
                Content = filter,
                Title = Ralsanex.Fip.Resources.Properties.Fip.Resources.AnalysisConfiguration,
                Padding = 5
            };

            // appel de la page en modale
            Navigation.PushModalAsync(new SimpleModalPage(page, viewModel));
        }

        private class SimpleModalPage : ModalPage
        {
            public SimpleModalPage(Page page, AnalysisConfigurationViewModel viewModel) : base(new SimpleCloseAndSaveCmd(page, viewModel), page)
            {
                // The modal's content shares this view's view model, so edits in the filter act
                // directly on the object the summary is bound to.
                page.BindingContext = viewModel;
            }
        }

        private class SimpleCloseAndSaveCmd : SimpleCloseCmd
        {
            private readonly AnalysisConfigurationViewModel _viewModel;

            public SimpleCloseAndSaveCmd(Page page, AnalysisConfigurationViewModel viewModel) : base(page)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Validate is called before the base close on every execution of the command.
            /// </summary>
            public override void Execute(object parameter)
            {
                _viewModel.Validate();
                base.Execute(parameter);
            }
        }
    }
}
