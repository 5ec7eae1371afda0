/*
 * Opens a map for a geolocation field through an action supplied later with SetOpenMapAction. The
 * field's geolocation is converted into a device URI on every check. The command is enabled only
 * when an action is set, a geolocation exists and the URI path contains no "NaN".
 */
using FipMobile.Files.GeoLocation;
using Ralsanex.Fip.Models.Identifications;
using System;
using System.Windows.Input;

namespace FipMobile.Ui.Commands
{
    class OpenUriCommand : ICommand
    {
        private readonly GeolocationIdentificationField _geoLocationField;

        private Action<GeolocationIdentificationField> _openMapAction;

        public event EventHandler CanExecuteChanged = delegate { };

        public OpenUriCommand(GeolocationIdentificationField geoLocationField)
        {
            _geoLocationField = geoLocationField;
        }

        public bool CanExecute(object parameter)
        {
            var geoUri = GetGeoUri();
            return CanExecute(geoUri);
        }

        public void Execute(object parameter)
        {
            var geoUri = GetGeoUri();
            // The URI is rebuilt here rather than cached, so changes to the field since the last
            // CanExecute are taken into account.
            if (CanExecute(geoUri))
                _openMapAction(_geoLocationField);
        }

        Uri GetGeoUri()
        {
            if (_geoLocationField.Geolocation == null) return null;
            // new Uri throws UriFormatException if the converted string is not a valid absolute
            // URI.
            return new Uri(GeoLocationUriConverter.ToDeviceUri(_geoLocationField.Geolocation));
        }

        bool CanExecute(Uri geoUri)
        {
            if (_openMapAction == null || geoUri == null)
                return false;

            // A coordinate formatted as NaN shows up in the path text, and such a URI keeps the
            // command disabled.
            return !geoUri.AbsolutePath.Contains("NaN");
        }

        public void SetOpenMapAction(Action<GeolocationIdentificationField> openMapAction)
        {
            _openMapAction = openMapAction;
            CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
