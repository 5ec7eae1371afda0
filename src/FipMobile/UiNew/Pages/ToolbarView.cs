/*
 * Fills a page's toolbar from a ToolbarViewModel and re-adds its items on the main thread each
 * time the model reports an update-count change. The subscription is made in the constructor and
 * removed only in Dispose, so until Dispose is called the model keeps a reference to this view.
 * The save and autonomous probe items depend on visibility checks on the model, evaluated again at
 * every refresh.
 */
using System;
using System.ComponentModel;
using FipApp.ViewModels;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class ToolbarView : BaseToolbarView, IDisposable
    {
        readonly ToolbarViewModel _viewModel;
        public ToolbarView(ToolbarViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        public void Dispose()
        {
            _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        }

        void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ToolbarViewModel.PropertyUpdateCount)
            {
                // Queues the parameterless refresh inherited from BaseToolbarView, so the model
                // can raise this change from any thread.
                Device.BeginInvokeOnMainThread(RefreshToolbarItems);
            }
        }

        /// <summary>
        /// Primary items are added in order: share, optional save, report, archive, optional
        /// autonomous probe, then the three cancel commands. Settings, help, support and about go
        /// to the secondary menu.
        /// </summary>
        protected override void RefreshToolbarItems(Page page)
        {
            AddCommand(page, _viewModel.SharingCommand, ToolbarItemOrder.Primary, Commands.SharingCommand, "ic_menu_share.png", Ralsanex.Fip.Resources.Properties.Fip.Resources.Share);

            if (_viewModel.IsSaveButtonVisible())
            {
                AddCommand(page, _viewModel.SaveCommand, ToolbarItemOrder.Primary, Commands.SaveCommand, "ic_menu_save.png", Ralsanex.Fip.Resources.Properties.Fip.Resources.FileMenuSave);
            }

            AddCommand(page, _viewModel.ReportCommand, ToolbarItemOrder.Primary, Commands.ReportCommand, "viewPdfReport.png", Ralsanex.Fip.Resources.Properties.Fip.Resources.MenuIconReport);
            // The archive item is given an icon but an empty text.
            AddCommand(page, _viewModel.ArchiveCommand, ToolbarItemOrder.Primary, Commands.ArchiveCommand, "ic_menu_archives.png", "");

            if (_viewModel.IsAutonomousProbeCommandVisible())
            {
                AddCommand(page, _viewModel.AutonomousProbeCommand, ToolbarItemOrder.Primary,
                    Commands.AutonomousProbeCommand, "StandaloneMode.png", "Autonomous probe");
            }

            AddCommand(page, _viewModel.CancelAnalysisCommand, ToolbarItemOrder.Primary, Commands.CancelAnalysisCommand);
            // The as cast passes null when the command is not an ITextCommand.
            AddCommand(page, _viewModel.CancelConnectionCommand as Ralsanex.Fip.ViewModels.Commands.ITextCommand, ToolbarItemOrder.Primary, Commands.CancelConnectionCommand);
            AddCommand(page, _viewModel.CancelMpoCaptureCommand, ToolbarItemOrder.Primary, Commands.CancelMpoCaptureCommand);

            AddCommand(page, _viewModel.AppSettingsCommand, ToolbarItemOrder.Secondary, Commands.AppSettingsCommand);
            AddCommand(page, _viewModel.HelpCommand, ToolbarItemOrder.Secondary, Commands.HelpCommand);
            AddCommand(page, _viewModel.SupportCommand, ToolbarItemOrder.Secondary, Commands.SupportCommand);
            AddCommand(page, _viewModel.AboutCommand, ToolbarItemOrder.Secondary, Commands.AboutCommand);
        }
    }
}
