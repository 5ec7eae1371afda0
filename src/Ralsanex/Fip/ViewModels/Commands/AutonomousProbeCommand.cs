/*
 * Switches the connected probe into autonomous mode and then disconnects. Execute sends a new
 * AutonomousParameters through the Fip API and subscribes to its PropertyChanged. On the first
 * change notification the handler unsubscribes and, if Success is set, asks the connection service
 * to disconnect with the autonomous-mode-expected message.
 */
using System.ComponentModel;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class AutonomousProbeCommand : ValidProbeStateCommand
    {
        private readonly IConnectionService _connectionService;

        public string Text { get; private set; }
        
        public AutonomousProbeCommand(ConnectionInfo connectionInfo, IConnectionService connectionService)
            : base(connectionInfo)
        {
            _connectionService = connectionService;
            Text = "Autonomous probe";
        }

        public bool IsSupported()
        {
            // Without connect parameters the feature counts as unsupported, and the probe
            // capability is not read.
            if (ConnectionInfo.ConnectParameters == null)
                return false;

            return ConnectionInfo.FipHandle.Capability.SupportAutonomous;
        }

        public override bool CanExecute(object parameter)
        {
            // State is recomputed on every query, so the answer reflects the probe at call time.
            RefreshState();
            return base.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                var parameters = new AutonomousParameters(true);
                parameters.PropertyChanged += ParametersOnPropertyChanged;
                CmaxApi.Current.Fip.SetAutonomousProbe(ConnectionInfo.FipHandle, parameters);
            }
        }

        private void ParametersOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var parameters = (AutonomousParameters) sender;
            // The handler unsubscribes on the first notification, whatever property changed, so it
            // runs at most once per execute. A notification where Success is false never
            // disconnects.
            parameters.PropertyChanged -= ParametersOnPropertyChanged;
            if (parameters.Success)
                _connectionService.Disconnect(DisconnectReason.RequestByUser, UserMessageType.AutonomousModeExpected);   
        }
    }
}
