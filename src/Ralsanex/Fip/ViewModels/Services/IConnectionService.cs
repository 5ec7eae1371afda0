using System.Windows.Input;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.Firmware;

namespace Ralsanex.Fip.ViewModels.Services
{
    /// <summary>
    /// Manages the connection state of CMax fips
    /// </summary>
    public interface IConnectionService
    {
        /// <summary>
        /// Gets the connection info
        /// </summary>
        ConnectionInfoBase ConnectionInfo { get; }

        /// <summary>
        /// Gets the fips list, and some associated info like if probes are in use
        /// </summary>
        FipsListInfo FipsListInfo { get; }

        /// <summary>
        /// Gets the Disconnect command
        /// </summary>
        ICommand CancelConnectionCommand { get; }

        /// <summary>
        /// Disconnect the current fip if any
        /// </summary>
        void Disconnect(DisconnectReason reason, UserMessageType userMessage);

        /// <summary>
        /// Same as the other overload but without a user message type to show.
        /// </summary>
        void Disconnect(DisconnectReason reason);

        void Connect(ConnectParameters connectParameters);

        void CancelConnect();

        bool ConfirmConnection();

        bool GoToLiveVideoMode();

        bool CanCallSampleObservers();

        /// <summary>
        /// Progress and completion are reported through the given observer.
        /// </summary>
        void UpdateFirmware(IFirmwareUpdateObserver firmwareObserver);

        /// <summary>
        /// Reports whether a firmware update is running on this service.
        /// </summary>
        bool UpdatingFirmware { get; }

    }
}
