/*
 * Builds a table of identification fields in two sections: editable fields first, then read-only
 * ones. Each section is sorted by Order, and every cell receives the view model's geolocation
 * command. The constructor also gives the view model an action that opens a geolocation field's
 * coordinates in a map app through Xamarin.Essentials on the main thread. If Android finds no map
 * activity, the action falls back to a Google Maps web URL opened through an Android intent.
 */
using Android.Content;
using Android.Net;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Models.Identifications;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using FipMobile.ViewModels;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;

namespace FipMobile.Ui.Views
{
  internal class IdentificationView : TableView
  {
    public IdentificationView(IdentificationViewModel viewModel, Page identificationPage)
    {
      Intent = TableIntent.Data;
      // Uneven rows let each field cell size itself.
      HasUnevenRows = true;
      VerticalOptions = LayoutOptions.Fill;
      Root = new TableRoot
              {
                  new TableSection (FipResources.Get("CheckBoxReportIdentifiers").ToUpper()) 
                  {
                      // The collection initializer adds each created cell to the section, so the
                      // query runs while the table is built.
                      viewModel.Fields
                              .Where(x => !x.IsReadOnly)
                              .OrderBy(x => x.Order)
                              .Select(x => Ui.Controls.Identification.IdentificationBaseCell.Create(x, viewModel.MapAdressCommand.GeoLocationCommand))
                  },
                  new TableSection (FipResources.Get("ReadonlyIdentifier").ToUpper()) 
                  {
                      viewModel.Fields
                              .Where(x => x.IsReadOnly)
                              .OrderBy(x => x.Order)
                              .Select(x => Ui.Controls.Identification.IdentificationBaseCell.Create(x, viewModel.MapAdressCommand.GeoLocationCommand))
                  }
              };
      viewModel.SetOpenMapAction(geoLocationModel => OpenMapAction(geoLocationModel, identificationPage));
    }

    private void OpenMapAction(GeolocationIdentificationField geoLocationModel, Page identificationPage)
    {
      // Only the Location of this map view model is used below.
      var mapviewModel = new IdentificationMapViewModel(geoLocationModel.Geolocation, "");
      var location = new Xamarin.Essentials.Location(mapviewModel.Location.Latitude, mapviewModel.Location.Longitude);
      // NavigationMode None shows the place without starting directions.
      var options = new MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.None };
      Device.BeginInvokeOnMainThread(async () =>
      {
        try
        {
          // Inside the async lambda, any exception would otherwise go unobserved, so both catch
          // blocks handle it here.
          await Map.OpenAsync(location, options);
        }
        catch (global::Android.Content.ActivityNotFoundException)
        {
          // No map application available to open or navigate to location
          var softwareMapsIntent = new Intent(global::Android.Content.Intent.ActionView,
            global::Android.Net.Uri.Parse("https://www.google.com/maps?q=" + location.Latitude.ToString(CultureInfo.InvariantCulture) +
                      "," + location.Longitude.ToString(CultureInfo.InvariantCulture)));
          // NewTask is required because the activity is started from the application context
          // rather than from an activity.
          softwareMapsIntent.AddFlags(ActivityFlags.NewTask);
          global::Android.App.Application.Context.StartActivity(softwareMapsIntent);
        }
        catch (Exception)
        {
        }
      });
    }
  }
}
