/*
 * Pauses or resumes the device link: a true parameter pauses, anything else resumes. Pausing polls
 * every 100 ms until the application state leaves any in-progress state and the secondary state
 * has finished connecting, detecting or waking. It then pauses user messages, marks the secondary
 * state Sleeping and disconnects with GoToSleep. Resuming sets Cancel, which stops a pause that is
 * still waiting; only when no pause is waiting does it resume the application states and user
 * messages.
 */
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Mvvm;
using FipApp.States;

namespace FipApp.Commands
{
    internal class GoToSleepCommand : DelegateCommand
    {
        private readonly ApplicationStatesSubject _applicationStatesSubject;
        private readonly IConnectionService _connectionService;
        private readonly IUserMessageHandler _userMessageHandler;
        /// <summary>
        /// True only while Pause is in its waiting loops; the finally block clears it on every exit
        /// from them.
        /// </summary>
        private bool _pausing;

        public GoToSleepCommand(ApplicationStatesSubject applicationStatesSubject, IConnectionService connectionService, IUserMessageHandler userMessageHandler)
        {
            _applicationStatesSubject = applicationStatesSubject;
            _connectionService = connectionService;
            _userMessageHandler = userMessageHandler;
        }

        /// <summary>
        /// Checked before each poll; setting it, directly or through Unpause, makes a waiting Pause
        /// return without putting the device to sleep.
        /// </summary>
        public bool Cancel { get; set; }

        public override void Execute(object parameter)
        {
            // During an in-progress state the work runs off the UI thread, because Pause would
            // otherwise block the caller with its 100 ms sleeps until the state ends.
            if (_applicationStatesSubject.ApplicationState.InProgressState())
            {
                //Block pause while in a proper state
                TaskRunner.Current.RunNotOnUiThread(() =>
                {
                    //true for pause, false or null for resume, will resume only if pause requested first
                    if (parameter != null && (bool)parameter)
                    {
                        Pause();
                    }
                    else
                    {
                        Unpause();
                    }
                });
            }
            else
            {
                //true for pause, false or null for resume, does nothing after first resume
                if (parameter != null && (bool)parameter)
                {
                    // Outside in-progress states the call runs on the caller's thread. Pause can
                    // still sleep there while the secondary state is Connecting, Detecting or
                    // Waking.
                    Pause();
                }
                else
                {
                    Unpause();
                }
            }
        }

        private void Pause()
        {
            _pausing = true;
            // Cancel is reset here, so a resume issued before this pause does not cancel it.
            Cancel = false;

            bool loop = true;
            try
            {
                do
                {
                    if (Cancel)
                    {
                        return;
                    }
                    // E.g. an in-progress state lasting 350 ms gives four checks before the loop
                    // moves on.
                    if (_applicationStatesSubject.ApplicationState.InProgressState())
                    {
                        TaskRunner.Current.Sleep(100);
                    }
                    else
                    {
                        loop = false;
                    }
                } while (loop);

                loop = true;
                do
                {
                    if (Cancel)
                    {
                        return;
                    }
                    switch (_applicationStatesSubject.ApplicationSecondaryState)
                    {
                        case ApplicationSecondaryState.Connecting:
                        case ApplicationSecondaryState.Detecting:
                        case ApplicationSecondaryState.Waking:
                            //Waiting for connection to start and end
                            TaskRunner.Current.Sleep(100);
                            break;
                        // A device already Sleeping is left as is: the method returns without
                        // repeating the pause, the state change or the disconnect.
                        case ApplicationSecondaryState.Sleeping:
                            //Already sleeping
                            return;
                        default:
                            loop = false;
                            break;
                    }
                } while (loop);
                // A resume arriving during the last poll is honoured here, before anything is
                // changed.
                if (Cancel)
                {
                    return;
                }
            }
            finally
            {
                _pausing = false;
            }

            // Reached only when both waits finish without Cancel and without finding the Sleeping
            // state.
            _userMessageHandler.Pause();
            _applicationStatesSubject.SetApplicationSecondaryState(ApplicationSecondaryState.Sleeping);
            _connectionService.Disconnect(DisconnectReason.GoToSleep);
        }

        private void Unpause()
        {
            Cancel = true;
            // A resume during a waiting pause only cancels it. Nothing was paused yet, so the
            // states and messages are left alone.
            if (_pausing)
            {
                return; //Nothing to resume
            }

            _applicationStatesSubject.Resume();
            _userMessageHandler.Unpause();
        }
    }
}
