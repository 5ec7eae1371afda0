/*
 * Creates an analyzer dump file for the current probe and measure. A CreatingDumpFile user message
 * is set before the synchronous API call and completed after it returns.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class CreateDumpFileCommand : DelegateCommand
    {
        private readonly IMeasureInfo _measureInfo;
        private readonly Models.ConnectionInfo _connectionInfo;
        private readonly IUserMessageHandler _userMessageViewModel;
        
        public CreateDumpFileCommand(IMeasureInfo measureInfo, Models.ConnectionInfo connectionInfo, IUserMessageHandler userMessageViewModel)
        {
            _measureInfo = measureInfo;
            _connectionInfo = connectionInfo;
            _userMessageViewModel = userMessageViewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Always executable, since no probe or measure state is checked.
            return true;
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var fipHandle = _connectionInfo.FipHandle;
            var captureBeginMessage = UserMessageDetail.CreateMessage(UserMessageType.CreatingDumpFile);
            _userMessageViewModel.SetMessage(captureBeginMessage);
            CmaxApi.Current.Analyzer.CreateDumpFile(fipHandle, _measureInfo);
            // Completed after CreateDumpFile returns on the calling thread. If that call throws,
            // the message is not completed.
            _userMessageViewModel.CompleteMessage(captureBeginMessage);
        }
    }
}
