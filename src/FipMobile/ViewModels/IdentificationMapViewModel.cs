/*
 * Holds a measurement's location and title for a map screen, with the map position and the address
 * both read from Location on each access.
 */
using FipMobile.Services.GeoLocation;
using Ralsanex.Fip.Models.GeoLocation;
using Ralsanex.Mvvm;
using Xamarin.Essentials;

namespace FipMobile.ViewModels
{
	class IdentificationMapViewModel : BaseViewModel
    {		
		public GeoLocationModel Location { get; private set; }

		public Location MapsPosition => Location.ToMapsPosition();

        public string MeasureTitle { get; private set; }

		public string Address{ get { return Location.Address; } }

		public IdentificationMapViewModel(GeoLocationModel location, string measureTitle = "")
		{
			this.Location = location;
            MeasureTitle = measureTitle;
        }
	}
}
