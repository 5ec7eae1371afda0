/*
 * Opens the power meter modal and keeps the command enabled only while the observer reports an Opm
 * as present, refreshing when that presence changes.
 */
using FipApp.States;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Fip.ViewModels.ViewModels;

namespace FipApp.Commands
{
    internal class OpenOpmConfigurationPageCommand : OpenModalPageCommand
    {
        private readonly OpmObserverBase _opmObserver;

        public OpenOpmConfigurationPageCommand(ApplicationStatesSubject applicationStates, OpmObserverBase opmObserver)
            : base(applicationStates, ModalState.PowerMeter, Ralsanex.Fip.Resources.Properties.Fip.Resources.PowerMeterMenu)
        {
            _opmObserver = opmObserver;
            _opmObserver.PropertyChanged += OpmObserverPropertyChanged;
        }

        protected void OpmObserverPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Filters to the presence property so other observer changes do not trigger a refresh.
            if (e.PropertyName == OpmObserverBase.PropertyIsOpmPresent)
            {
                RefreshState();
            }
        }

        protected override void EnableState()
        {
            // Availability here depends only on presence, not on the connection or test state.
            Enabled = _opmObserver.IsOpmPresent;
        }
    }
}
