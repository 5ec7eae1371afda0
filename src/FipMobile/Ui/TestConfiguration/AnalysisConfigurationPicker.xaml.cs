/*
 * A tap on an enabled AnalysisConfigurationItem opens a modal choice list bound to the item's view
 * model. The list changes the selection in that view model, and closing the page through
 * SimpleCloseAndSaveCmd writes the selected choice's name back to item.Value before running the
 * base close.
 */
using System;
using System.Linq;
using FipMobile.Ui.Pages;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.TestConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalysisConfigurationPicker
    {
        private class SimpleModalPage : ModalPage
        {
            public SimpleModalPage(Page page, AnalysisConfigurationItem item, AnalysisConfigurationItemViewModel viewModel) : base(new SimpleCloseAndSaveCmd(page, item, viewModel), page)
            {
                page.BindingContext = viewModel;
            }
        }

        private class SimpleCloseAndSaveCmd : FipMobile.Commands.SimpleCloseCmd
        {
            private readonly AnalysisConfigurationItem _item;
            private readonly AnalysisConfigurationItemViewModel _viewModel;

            public SimpleCloseAndSaveCmd(Page page, AnalysisConfigurationItem item, AnalysisConfigurationItemViewModel viewModel) : base(page)
            {
                _item = item;
                _viewModel = viewModel;
            }

            public override void Execute(object parameter)
            {
                // At least one choice must have Selected set, because First throws
                // InvalidOperationException otherwise; if several are selected, the first one
                // wins.
                _item.Value = _viewModel.Choices.First(x => x.Selected).Name;

                base.Execute(parameter);
            }
        }

        public AnalysisConfigurationPicker()
        {
            InitializeComponent();
        }

        void TapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            var item = BindingContext as AnalysisConfigurationItem;

            // A binding context of another type, or a disabled item, makes the tap do nothing.
            if (item == null || !item.Enabled)
                return;

            var content = new AnalysisConfigurationPickerChoice();

            var viewModel = item.GetViewModel();

            var page = new ContentPage
                        {
                            Content = content,
                            Title = viewModel.Title,
                            Padding = 5,
                            BindingContext = viewModel
                        };

            Navigation.PushModalAsync(new SimpleModalPage(page, item, viewModel));
        }
    }
}
