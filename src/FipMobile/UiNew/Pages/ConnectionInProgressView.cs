/*
 * Progress screen shown while connecting to the probe, titled from the connection resource and
 * bound to the connection view model.
 */
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using FipMobile;

namespace FipMobile.UiNew.Pages
{
    class ConnectionInProgressView : RatioContentView
    {
        public ConnectionInProgressView(ConnectionViewModel viewModel) : base(new ProgressView(Resources.ProbeConnectionTitle), 1, null, null)
        {
            BindingContext = viewModel;
        }
    }
}
