/*
 * Shows identification fields together with an address helper. A map address command is
 * initialised at construction and may later ask the user to choose a destination field.
 * SubmitUserSelection then copies the geolocated address into the chosen field.
 * RequestUserSelection and MapAdressCommand raise property change notifications under the names
 * held in the two static strings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FipMobile.Ui.Commands;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.Models.Identifications;

namespace Ralsanex.Catalog.Fip.ViewModels.Identification
{
    internal class IdentificationViewModel : TabbedIdentificationViewModel
    {
        private IdentificationAddressSetCommand _mapAddressCommand;
        private bool _requestUserSelection;

        public static string PropertyMapAdressCommand = "MapAdressCommand";
        public static string PropertyRequestUserSelection = "RequestUserSelection";

        public IdentificationViewModel(
            IUserMessageHandler userMessageViewModel,
            IdentificationProxy identificationProxy,
            IdentificationAddressSetCommand mapAdressCommand
        ) : base(
            userMessageViewModel,
            identificationProxy)
        {

            MapAdressCommand = mapAdressCommand;

            // Started without being awaited, so construction returns before initialisation
            // finishes, and the callback may set RequestUserSelection later.
            async Task Initialize()
            {
                await MapAdressCommand.Initialize((request) =>
                {
                    RequestUserSelection = request;
                }, Identification.GeolocationField);
            }

            _ = Initialize();


        }

        public IdentificationAddressSetCommand MapAdressCommand
        {
            get { return _mapAddressCommand; }
            private set { this.ChangeProperty(PropertyMapAdressCommand, value, ref _mapAddressCommand); }
        }

        public bool RequestUserSelection
        {
            get { return _requestUserSelection; }
            private set { this.ChangeProperty(PropertyRequestUserSelection, value, ref _requestUserSelection); }
        }

        /// <summary>
        /// Does nothing when the command has no geolocation command, so callers need not check
        /// first.
        /// </summary>
        public void SetOpenMapAction(Action<GeolocationIdentificationField> openMapAction)
        {
            if (MapAdressCommand.GeoLocationCommand == null) return;
            MapAdressCommand.GeoLocationCommand.SetOpenMapAction(openMapAction);
        }

        /// <summary>
        /// Builds a new array on each read, in the order Address1, Address2, ZipCode, City, Ground.
        /// </summary>
        public string[] AddressIdentificationFieldsName
        {
            get
            {
                return new string[]
                {
                    Identification.FindField(IdentificationEnum.Address1).CustomIdentifier,
                    Identification.FindField(IdentificationEnum.Address2).CustomIdentifier,
                    Identification.FindField(IdentificationEnum.ZipCode).CustomIdentifier,
                    Identification.FindField(IdentificationEnum.City).CustomIdentifier,
                    Identification.FindField(IdentificationEnum.Ground).CustomIdentifier,
                };
            }
        }

        public void SubmitUserSelection(string selection)
        {
            // Cleared first so that the request ends even when the selection is empty or matches
            // no field.
            RequestUserSelection = false;

            if (string.IsNullOrEmpty(selection)) return;

            IdentificationFieldViewModel destination = Fields
                 .FirstOrDefault(x => x.CustomIdentifier == selection);

            if (destination == null) return;
            string geolocField = Identification.GeolocationField.Geolocation.Address;
            // The address is cut to the field's MaxLength. Example: a 40-character address going
            // into a field with MaxLength 32 keeps its first 32 characters.
            if (geolocField.Length > destination.MaxLength) destination.Value = geolocField.Substring(0, destination.MaxLength);
            else destination.Value = geolocField;
        }
    }
}
