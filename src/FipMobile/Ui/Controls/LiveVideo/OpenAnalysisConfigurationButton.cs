/*
 * A button that opens the analysis configuration page through an injected command, and is visible
 * only while that command or the button is enabled. Its caption is chosen once, at construction,
 * from the connected device's analysis capability. The button then tracks visibility from two
 * sources: the command's CanExecuteChanged event and the base class's SetIsEnabled hook. Both are
 * marshalled to the main thread.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.ViewModels.Services;
using FipApp.Commands;
using FipMobile.Ui.Controls;
using FipMobile.UiNew.Pages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls.LiveVideo
{
    internal class OpenAnalysisConfigurationButton : ThreadSafeButton
    {
        private readonly OpenAnalysisConfigurationPageCommand _command;

        public OpenAnalysisConfigurationButton(OpenAnalysisConfigurationPageCommand command)
        {
            _command = command;

            // Reads the connection at construction, so there must already be a connection; the
            // caption is not refreshed if the capability changes later.
            var connectionService = CmaxApi.Current.Container.Get<IConnectionService>();
            if (!connectionService.ConnectionInfo.FipHandle.Capability.SupportAnalysis)
            {
                // Devices without analysis support get a generic live-video configuration caption
                // instead of the command's own text.
                Text = Resources.LiveVideoConfiguration;
            }
            else
            {
                Text = _command.Text;
            }

            BackgroundColor = Styles.DORLEREXLightBlue;
            // Only iOS gets white text; other platforms keep their default text color on the light
            // blue background.
            if (Device.RuntimePlatform == "iOS")
            {
                TextColor = Color.White;
            }

            _command.CanExecuteChanged += CommandOnCanExecuteChanged;
        }

        private void CommandOnCanExecuteChanged(object sender, System.EventArgs eventArgs)
        {
            // Hides the button when the command is disabled rather than greying it out.
            Device.BeginInvokeOnMainThread(() => { IsVisible = _command.Enabled; });
        }

        protected override void SetIsEnabled(bool isEnabled)
        {
            base.SetIsEnabled(isEnabled);

            // Visibility follows enabled state here too, so whichever source changes last decides
            // whether the button is shown.
            Device.BeginInvokeOnMainThread(() => { IsVisible = isEnabled; });
        }

        /// <summary>
        /// Supplies the injected command wherever ThreadSafeButton asks for its command through
        /// this override.
        /// </summary>
        protected override System.Windows.Input.ICommand GetCommand()
        {
            return _command;
        }
    }
}
