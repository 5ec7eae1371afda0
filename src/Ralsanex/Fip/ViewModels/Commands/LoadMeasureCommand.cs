/*
 * Loads a measure from a file path and hands it to ChangeMeasureTestCommand, running on the main
 * thread through its base class. A loading message is shown while it works. A file-load-failed
 * message follows when the file yields no measure or loading throws. LastFileReadSuccess records
 * the outcome of the latest call so callers can check it afterwards.
 */
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Commands;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class LoadMeasureCommand : DelegateCommandOnMainThread
    {
        private readonly ChangeMeasureTestCommand _changeMeasureTestCommand;
        private readonly IFileRepository _fileRepository;
        private readonly IUserMessageHandler _userMessageHandler;

        public LoadMeasureCommand(ChangeMeasureTestCommand changeMeasureTestCommand,
                                  IFileRepository fileRepository,
                                  IUserMessageHandler userMessageHandler)
        {
            _changeMeasureTestCommand = changeMeasureTestCommand;
            _fileRepository = fileRepository;
            _userMessageHandler = userMessageHandler;
        }

        public bool LastFileReadSuccess { get; private set; }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        protected override void ExecuteOnMainThread(object parameter)
        {
            // Reset first so an early return or an exception leaves the flag false.
            LastFileReadSuccess = false;

            var fileToLoad = parameter as string;
            // A null or empty path returns before any message is set, so neither the loading nor
            // the error message appears.
            if (string.IsNullOrEmpty(fileToLoad))
                return;
            
            var loadingMessage = UserMessageDetail.CreateMessage(UserMessageType.LoadingMessage);
            _userMessageHandler.SetMessage(loadingMessage);

            try
            {
                var measure = _fileRepository.LoadMeasure(fileToLoad);
                LastFileReadSuccess = (measure != null);

                // Runs even when measure is null, and ChangeMeasureTestCommand ignores a null
                // parameter. If this call throws after a measure was loaded, LastFileReadSuccess
                // is already true and no error message is shown.
                _changeMeasureTestCommand.Execute(measure);
            }
            finally
            {
                // The finally block completes the loading message and shows the error even when
                // loading throws, while the exception still reaches the caller.
                _userMessageHandler.CompleteMessage(loadingMessage);
                if (!LastFileReadSuccess)
                {
                    var errorMessage = UserMessageDetail.CreateMessage(UserMessageType.FileLoadFailed);
                    // The stored message text is used as a format string, with the file name from
                    // the path filling its placeholder.
                    errorMessage.Message = string.Format(errorMessage.Message, _fileRepository.GetFileName(fileToLoad));

                    _userMessageHandler.SetMessage(errorMessage);
                }
            }
        }
    }
}
