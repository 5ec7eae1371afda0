using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.LiveVideo
{
    public class ProbeErrorViewModel : BaseViewModel
    {
        private readonly IUserMessageHandler _userMessageViewModel;
        private readonly ConnectionInfo _connectionInfo;
        private readonly IProbeErrorCodeInterpreter _errorCodeInterpreter;

        public ProbeErrorViewModel(IUserMessageHandler userMessageViewModel, ConnectionInfo connectionInfo, IProbeErrorCodeInterpreter errorCodeInterpreter)
        {
            _userMessageViewModel = userMessageViewModel;
            _connectionInfo = connectionInfo;
            _errorCodeInterpreter = errorCodeInterpreter;
        }

        /// <summary>
        /// Returns false only for a China lock probe when the UI language is not Chinese. The
        /// message callback then ends the application.
        /// </summary>
        public bool ValidateChinaLock(FipHandle handle)
        {
            //if the probe is not a China lock, validation pass
            if (!handle.Descriptor.IsChinaLock)
            {
                return true;
            }

            //if the language is Chinese and the probe is also a China lock, validation pass
            if (FipResources.CultureInformation.TwoLetterISOLanguageName == "zh")
            {
                return true;
            }

            //if the language is not Chinese and the probe is a China lock, validation fail

            //display a message with the instructions, then kill the application because it cannot be used at all
            _userMessageViewModel.SetMessage(UserMessageType.FipChinaLockInstructions, answer => RunningDevice.KillApplication("Instrument", "chinaLock", handle.Descriptor.Name));

            return false;
        }

        public void UpdateSample(int errorCode)
        {
            bool criticalError;
            var malfunctionCodes = _errorCodeInterpreter.ConvertErrorCode(errorCode, out criticalError);

            // A null result means there are no malfunction codes to handle.
            if (malfunctionCodes == null)
                return;

            LogMalfunctionCodes(malfunctionCodes);
        }

        private void LogMalfunctionCodes(string[] malfunctionCodes)
        {
            if (!_connectionInfo.FipHandle.IsValid)
            {
                // The connection can be lost on a pending sample request, it's normal
                return;
            }
        }
    }
}
