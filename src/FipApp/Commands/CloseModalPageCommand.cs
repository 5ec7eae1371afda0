/*
 * Base command for closing a modal page. It stays disabled until ChangeCanExecute(true) is called.
 * Execute then sets the modal state to None, and sends an analytics event when the Result page is
 * the one closing. Subclasses add their work around that step and reuse RaiseCanExecuteChanged.
 */
using System;
using System.Windows.Input;
using FipApp.States;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipApp.Commands
{
    internal class CloseModalPageCommand : ICommand
    {
        protected readonly ApplicationStatesSubject ApplicationStates;
        private readonly IAnalyticsTracker analyticsTracker;
        /// <summary>
        /// Defaults to false, so a new command cannot execute until ChangeCanExecute enables it.
        /// </summary>
        private bool _canExecute;

        public event System.EventHandler CanExecuteChanged;

        public CloseModalPageCommand(ApplicationStatesSubject applicationStates, IAnalyticsTracker analyticsTracker)
        {
            ApplicationStates = applicationStates;
            this.analyticsTracker = analyticsTracker;
        }

        virtual public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        virtual public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            if (ApplicationStates.ModalState == ModalState.Result)
            {
                analyticsTracker.TrackEvent("OnViewSavedCaptureResult");
            }

            ApplicationStates.SetModalState(ModalState.None);
        }

        virtual protected void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null) handler(this, System.EventArgs.Empty);
        }

        public void ChangeCanExecute(bool canExecute)
        {
            // Repeated calls with the same value raise no CanExecuteChanged event.
            if (_canExecute == canExecute)
            {
                return;
            }

            _canExecute = canExecute;
            RaiseCanExecuteChanged();
        }
    }
}
