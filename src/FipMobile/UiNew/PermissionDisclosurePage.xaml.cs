/*
 * Code-behind for a two-step disclosure carousel. Next advances the pages and, on the last page,
 * asks the view model to request location permission. Previous steps back without going below the
 * first page. The page pops itself from the modal stack when the view model reports it should
 * close.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FipMobile.ViewModels;

namespace FipMobile.UiNew
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PermissionDisclosurePage : ContentPage
  {
    private const int NO_OF_DISCLOSURE_PAGE = 2;
    private readonly PermissionDisclosureViewModel viewModel;
    internal PermissionDisclosurePage(PermissionDisclosureViewModel viewModel)
    {
      BindingContext = viewModel;
      InitializeComponent();
      this.viewModel = viewModel;
      this.viewModel.PropertyChanged += viewModel_PropertyChanged;
    }

    private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {

      // The pop happens only when the modal stack is non-empty, and it is marshalled to the main
      // thread.
      if (e.PropertyName == PermissionDisclosureViewModel.PropertyClosePermissionDisclosurePage && viewModel.ClosePermissionDisclosurePage)
      {
        if (Navigation.ModalStack.Count > 0)
        {
          Device.BeginInvokeOnMainThread(() =>
          {
            Navigation.PopModalAsync();
          });
        }
      }
    }

    //Button events on xaml
    public void NextPage(object sender, EventArgs args)
    {
      // With two pages, position 1 is the last one, so 1+1 equals the count and triggers the
      // permission request.
      if (carouselView.Position+1 != NO_OF_DISCLOSURE_PAGE)
      {
        carouselView.Position = carouselView.Position + 1;
      }
      else
      {
        viewModel.RequestLocationPermission();
      }
    }
    public void PreviousPage(object sender, EventArgs args)
    {
      if (carouselView.Position != 0)
      {
        carouselView.Position = carouselView.Position - 1;
      }
    }
  }
}
