/*
 * Closes the application after the save question. Execute asks through
 * AskToSaveDirtyMeasureAndSaveCommand and, unless the user cancels, either stops device detection
 * or disconnects, depending on the current application state. It then marks the application Closed
 * and passes the answer on to OnAnswer.
 */
using System;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Ralsanex.Mvvm;

namespace FipApp.Commands
{
    class CloseApplicationCommand : ValidStateCommand
    {
        private readonly States.ApplicationStatesSubject _applicationStates;
        private readonly DisconnectedViewModel _disconnectedViewModel;
        private readonly IConnectionService _connectionService;
        private readonly CommandFactory _commandFactory;

        /// <summary>
        /// Receives the user's answer after the application has been closed; it is not called when
        /// the answer is Cancel.
        /// </summary>
        public Action<MessageType> OnAnswer { get; set; }

        public CloseApplicationCommand(States.ApplicationStatesSubject applicationStates, DisconnectedViewModel disconnectedViewModel, IConnectionService connectionService, CommandFactory commandFactory)
        {
            _applicationStates = applicationStates;
            _disconnectedViewModel = disconnectedViewModel;
            _connectionService = connectionService;
            _commandFactory = commandFactory;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AskToSaveDirtyMeasureAndSaveCommand command = _commandFactory.GetCommand<AskToSaveDirtyMeasureAndSaveCommand>();
            // Closing happens inside the answer callback, so nothing is torn down until the save
            // question has been answered.
            command.OnAnswer = answer =>
            {
                //If the question is cancelled
                if (answer == MessageType.Cancel)
                {
                    return;
                }

                CloseApplication();
                OnAnswer?.Invoke(answer);
            };
            command.Execute(null);
        }

        /// <summary>
        /// Failures while stopping detection or disconnecting are only logged. The finally block
        /// sets Closed in every case, so a failing disconnect does not keep the application open.
        /// </summary>
        private void CloseApplication()
        {
            try
            {
                if(_applicationStates.ApplicationState == States.ApplicationState.Disconnected)
                {
                    _disconnectedViewModel.StopDetection();
                }
                else
                {
                    // In ApplicationConnectionService the Closing reason makes the disconnect run
                    // on this thread and skips its switch to Disconnected, so the Closed state set
                    // below is the last one.
                    _connectionService.Disconnect(DisconnectReason.Closing);
                }
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
            finally
            {
                _applicationStates.SetApplicationState(States.ApplicationState.Closed);
            }
        }
    }
}
