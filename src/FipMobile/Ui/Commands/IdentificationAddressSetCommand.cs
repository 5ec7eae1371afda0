/*
 * Drives a command that calls back for a user selection, enabled only when a geolocation field has
 * a location whose address is known. Initialize stores the callback, moves the PropertyChanged
 * subscription from any previous field to the new one, builds an OpenUriCommand for it and
 * resolves the address. Each time the field's geolocation changes, a missing address is looked up
 * through the location service, the bound flag is updated and CanExecuteChanged is raised so bound
 * controls query again. IsVisible is false while the tests subject's current modification is a
 * TestFlowTest.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FipMobile.Services.GeoLocation;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.ViewModels.Models;

namespace FipMobile.Ui.Commands
{
    class IdentificationAddressSetCommand : ICommand
    {
        private Action<bool> _requestUserSelection;
        private GeolocationIdentificationField _geoLocationField;
        private bool _addressBinded;
        private readonly TestsSubject _testsSubject;
        private readonly LocationService _geoLocationService;

        public event EventHandler CanExecuteChanged = delegate { };

        public IdentificationAddressSetCommand(LocationService geoLocationService, TestsSubject testsSubject)
        {
            _geoLocationService = geoLocationService;
            _testsSubject = testsSubject;
        }

        public bool CanExecute(object parameter)
        {
            // _addressBinded is set only by RefreshMapAddressCommand, so the command stays
            // disabled until Initialize or a geolocation change has run it.
            return _requestUserSelection != null && _geoLocationField != null && _geoLocationField.Geolocation != null &&_addressBinded;
        }

        public bool IsVisible => !(_testsSubject.CurrentModification is Ralsanex.Fip.Models.Tests.TestFlowTest);

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            _requestUserSelection(true);
        }

        /// <summary>
        /// When Initialize receives a null field this keeps the command built for the previous
        /// field.
        /// </summary>
        public OpenUriCommand GeoLocationCommand { get; private set; }

        public async Task Initialize(Action<bool> requestUserSelection, GeolocationIdentificationField geoLocationField)
        {
            _requestUserSelection = requestUserSelection;

            // Unsubscribing first keeps a replaced field from triggering refreshes of this
            // command.
            if (_geoLocationField != null)
                _geoLocationField.PropertyChanged -= GeoLocationFieldOnPropertyChanged;

            _geoLocationField = geoLocationField;

            if (_geoLocationField != null)
                GeoLocationCommand = new OpenUriCommand(_geoLocationField);

            if (_geoLocationField != null)
                _geoLocationField.PropertyChanged += GeoLocationFieldOnPropertyChanged;

            await RefreshMapAddressCommand();
        }

        private async Task RefreshMapAddressCommand()
        {
            // With no geolocation the flag keeps its old value, but CanExecute still returns false
            // because it checks Geolocation itself.
            if (_geoLocationField?.Geolocation != null)
            {
                var hasAddress = _geoLocationField.Geolocation.HasAddress();
                if (!hasAddress)
                {
                    // The service is called only when no address is present, and the flag is then
                    // taken from HasAddress on the same object after the call.
                    await _geoLocationService.BindAddressWithLocation(_geoLocationField.Geolocation);
                    hasAddress = _geoLocationField.Geolocation.HasAddress();
                }
                _addressBinded = hasAddress;
            }
            // Raised even when nothing changed, so listeners always query CanExecute again.
            CanExecuteChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The event source cannot await this handler, so several geolocation changes in a row can
        /// run overlapping refreshes.
        /// </summary>
        private async void GeoLocationFieldOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == GeolocationIdentificationField.PropertyGeolocation)
            {
                await RefreshMapAddressCommand();
            }
        }
    }
}
