/*
 * Modal page listing test configurations and analysis configurations. The public constructor
 * builds the list view and a save-and-close command. The private constructor wires a
 * factory-supplied file-import command to this page. When the list is editable, an import item is
 * added and, on iOS, an edit toggle too. Closing saves the view model once, leaves edit mode and
 * closes the modal.
 */
using Xamarin.Forms;
using FipApp.Commands;
using FipMobile.Ui.TestConfiguration;
using FipMobile.Ui.Utilities;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Ralsanex.Mvvm;
using FipMobile.File.Import;

namespace FipMobile.Ui.Pages
{
	class TestConfigurationsPage : ModalPage
	{
		private readonly TestConfigurationsAndAnalysisConfigurationEditionViewModel _viewModel;
        private readonly FileImportCommand _fileImportCommand;

		public TestConfigurationsPage(CommandFactory commandFactory, TestConfigurationsAndAnalysisConfigurationEditionViewModel viewModel)
			: this(commandFactory, viewModel, CreateView(), new SimpleCloseAndSaveCmd(viewModel, commandFactory.GetCommand<CloseModalPageCommand>()))
		{
			
		}

		private TestConfigurationsPage(CommandFactory commandFactory, TestConfigurationsAndAnalysisConfigurationEditionViewModel viewModel, View view,
			SimpleCloseAndSaveCmd closeCommand)
			: base(closeCommand, Ralsanex.Fip.Resources.Properties.Fip.Resources.TestConfigurationTitle, view)
		{
			_viewModel = viewModel;
			// The import command is given this page and an Executed callback. After an import it
			// forces the filtered list to refresh, so imported configurations appear.
			_fileImportCommand = commandFactory.GetCommand<FileImportCommand>();
			_fileImportCommand.Page = this;
            _fileImportCommand.Executed = () => viewModel.TestConfigurationList.ForceFilterRefresh();
            Padding = new Thickness(0.0);
			// Toolbar items are added only for an editable list. A read-only list gets just the
			// Done item from the base page.
			if (_viewModel.TestConfigurationList.IsEditable) AddToolbarItems();
			// The page's binding context is the whole view model. CreateView sets none on the list
			// view.
			BindingContext = _viewModel;
		}

		private static AnalysisConfigurationAndTestConfigListView CreateView()
		{
			return new AnalysisConfigurationAndTestConfigListView();
		}

		private void AddToolbarItems()
		{
            AddImportToolbarItem();
			// The edit toggle is added on iOS only. Other platforms get the import item alone.
			if (Device.RuntimePlatform == Device.iOS)
			{
				AddEditToolbarItem();
			}
		}



        private void AddEditToolbarItem()
        {
            var toggleEdition = new Command(ToggleIsEditing);            
            var toolbarItem = new ToolbarItem
            {
                Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.Edit,
                Command = toggleEdition,
                IconImageSource = "ic_menu_edit.png",
            };

            toolbarItem.BindingContext = _viewModel.TestConfigurationList;
            // Text and icon follow the list's IsEditing through converters that choose between the
            // Done and Edit texts and between the terminate and edit icons. The initializer values
            // hold only until the bindings apply.
            toolbarItem.SetBinding(MenuItem.TextProperty, TestConfigurationFilteredListViewModel.IsEditingPropertyName, BindingMode.OneWay, new BoolToObjectConverter<string>(Ralsanex.Fip.Resources.Properties.Fip.Resources.Done, Ralsanex.Fip.Resources.Properties.Fip.Resources.Edit));
            toolbarItem.SetBinding(MenuItem.IconImageSourceProperty, TestConfigurationFilteredListViewModel.IsEditingPropertyName, BindingMode.OneWay, new BoolToObjectConverter<string>("ic_menu_terminate.png", "ic_menu_edit.png"));
            ToolbarItems.Add(toolbarItem);
        }

        private void ToggleIsEditing()
        {
            // Flips edit mode, and the toolbar text and icon update through the bindings above.
            _viewModel.TestConfigurationList.IsEditing = !_viewModel.TestConfigurationList.IsEditing;
        }

        private void AddImportToolbarItem()
        {
            var toolbarItem = new ToolbarItem
                              {
                                  IconImageSource = "ic_menu_import.png",
                                  Command = _fileImportCommand
                              };
            ToolbarItems.Add(toolbarItem);
        }

        /// <summary>
        /// The _executed flag lets save and close run once per page. The cast requires the view
        /// model to be an AnalysisConfigurationEditionViewModel. Edit mode is switched off before
        /// the modal closes.
        /// </summary>
        private class SimpleCloseAndSaveCmd : DelegateCommand
		{
			private readonly TestConfigurationsAndAnalysisConfigurationEditionViewModel _viewModel;
			private readonly CloseModalPageCommand _closeModaleCmd;
			private bool _executed;

			public SimpleCloseAndSaveCmd(TestConfigurationsAndAnalysisConfigurationEditionViewModel viewModel, CloseModalPageCommand closeModaleCmd)
			{
				_viewModel = viewModel;
				_closeModaleCmd = closeModaleCmd;
			}
			public override bool CanExecute(object parameter)
			{
				return true;
			}
			public override void Execute(object parameter)
			{
				if (_executed)
				{
					return;
				}
				_executed = true;
                ((AnalysisConfigurationEditionViewModel)_viewModel).Save();
			    _viewModel.TestConfigurationList.IsEditing = false;
                _closeModaleCmd.Execute(null);
			}
		}
	}
}
