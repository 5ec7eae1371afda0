/*
 * Identification field that also carries a GeoLocationModel. Setting Geolocation stores the model,
 * rewrites the inherited string Value from ToIdentificationString (string.Empty for null), and
 * raises PropertyChanged with the name in PropertyGeolocation.
 */
using System.ComponentModel;
using Ralsanex.Fip.Models.GeoLocation;

namespace Ralsanex.Fip.Models.Identifications
{
    public class GeolocationIdentificationField : IdentificationField, INotifyPropertyChanged
    {
        private GeoLocationModel _geolocation;
        public static string PropertyGeolocation = "Geolocation";

        public GeolocationIdentificationField(int id) : base(id)
        {
        }

        public GeolocationIdentificationField(IdentificationEnum id) : base(id)
        {
        }

        public GeoLocationModel Geolocation
        {
            get { return _geolocation; }
            set
            {
                // Assigning the current model again returns early, so no event fires; setting
                // Value directly neither changes the model nor raises the event.
                if (_geolocation == value)
                    return;
                _geolocation = value;
                Value = value == null ? string.Empty : value.ToIdentificationString();
                OnPropertyChanged(PropertyGeolocation);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
