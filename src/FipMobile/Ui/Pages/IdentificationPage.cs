/*
 * A page for an identification view model that shows IdentificationView. When the map-address
 * command is visible, a toolbar item for the civic address is added and kept present only while
 * that command can execute. The page also watches RequestUserSelection and, on the main thread,
 * offers the address field names in an action sheet, then submits the chosen name. On disappearing
 * it records an analytics event unless it is a TabIdentificationPage. Dispose removes only the
 * property-changed handler.
 */
using System;
using System.ComponentModel;
using FipMobile.Ui.Views;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Models.Analytics;
using Xamarin.Forms;

namespace FipMobile.Ui.Pages
{
    class IdentificationPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Protected so that derived pages can reach the view model.
        /// </summary>
        protected readonly IdentificationViewModel ViewModel;

        /// <summary>
        /// Stays null when the map-address command is not visible.
        /// </summary>
        private readonly ToolbarItem _requestAddressToolbarItem;
        private readonly IAnalyticsTracker analyticsTracker;

        public IdentificationPage(IdentificationViewModel viewModel, IAnalyticsTracker analyticsTracker)
        {
            ViewModel = viewModel;
            this.analyticsTracker = analyticsTracker;
            Padding = new Thickness(0, 0, 0, 0);
            IconImageSource = "identification.png";
            Title = Ralsanex.Fip.Resources.Properties.Fip.Resources.TitleIdentification;
            Content = new IdentificationView(viewModel, this);

            if (viewModel.MapAdressCommand.IsVisible)
            {
                _requestAddressToolbarItem = new ToolbarItem
                {
                    IconImageSource = "ic_menu_request_address.png",
                    Order = ToolbarItemOrder.Default,
#pragma warning disable 618
                    Text = Ralsanex.Fip.Resources.Properties.Fip.Resources.General_GetCivicAddress,
#pragma warning restore 618
                    Command = viewModel.MapAdressCommand
                };
                // Sets the initial toolbar state from the command's current CanExecute.
                RefreshToolbar();

                ViewModel.MapAdressCommand.CanExecuteChanged += MapAdressCommandOnCanExecuteChanged;
            }

            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        public void Dispose()
        {
            ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        }

        private void MapAdressCommandOnCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            // The toolbar is changed only on the main thread, whatever thread raised the event.
            Device.BeginInvokeOnMainThread(RefreshToolbar);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IdentificationViewModel.PropertyRequestUserSelection)
            {
                Device.BeginInvokeOnMainThread(RequestUserSelection);
            }
        }

        private async void RequestUserSelection()
        {
            // Reads the current value when the posted call runs and does nothing unless it is
            // true.
            if (!ViewModel.RequestUserSelection)
            {
                return;
            }

            var cancel = Ralsanex.Fip.Resources.Properties.Fip.Resources.General_Cancel;
            // Arguments are title, cancel, no destructive button, and the field names as choices.
            string result = await DisplayActionSheet(Ralsanex.Fip.Resources.Properties.Fip.Resources.General_InputTheCivicAddressToField,
                cancel, null, ViewModel.AddressIdentificationFieldsName);

            // A dismissed sheet or the cancel choice becomes an empty string, so the view model
            // always receives a non-null string.
            if (string.IsNullOrEmpty(result) || result == cancel)
            {
                result = string.Empty;
            }

            ViewModel.SubmitUserSelection(result);
        }

        protected void RefreshToolbar()
        {
            // The Contains checks make repeated refreshes neither add the item twice nor remove a
            // missing one.
            if (!ViewModel.MapAdressCommand.CanExecute(null))
            {
                if (ToolbarItems.Contains(_requestAddressToolbarItem))
                {
                    ToolbarItems.Remove(_requestAddressToolbarItem);
                }
            }
            else
            {
                if (!ToolbarItems.Contains(_requestAddressToolbarItem))
                {
                    ToolbarItems.Add(_requestAddressToolbarItem);
                }
            }
        }

        protected override void OnDisappearing()
        {
            // track only if it's not a tab
            if (!(this is TabIdentificationPage))
                analyticsTracker.TrackEvent("OnViewChangeIdentifierSavedCapture");

            base.OnDisappearing();
        }
    }
}
