/*
 * Owns one mutable ApplicationStates instance and publishes it to the registered IStatesObserver
 * instances. Each property setter ignores a write of the current value, stores the new value, then
 * calls the observers with the same shared object. Observers therefore always see the latest
 * values and must copy the object to keep an earlier one. From outside, states change only through
 * the Set methods and Resume.
 */
using Ralsanex.Fip.ViewModels;
using Ralsanex.Mvvm;

namespace FipApp.States
{
    class ApplicationStatesSubject : SubjectBase<IStatesObserver, ApplicationStates>
    {
        readonly ApplicationStates _states;

        public ApplicationStatesSubject()
        {
            _states = new ApplicationStates();
        }

        /// <summary>
        /// Returns the live object itself, so any holder of this reference sees later changes.
        /// </summary>
        public override ApplicationStates CurrentModification => _states;

        public ApplicationState ApplicationState
        {
            get => _states.ApplicationState;
            private set
            {
                if (_states.ApplicationState == value) { return; }
                _states.ApplicationState = value;
                // Only primary state changes are logged; secondary and modal changes just notify.
                Log.LogInfo(this, "new ApplicationState: " + value);
                CallRegistredObservers(CurrentModification);
            }
        }

        public ApplicationSecondaryState ApplicationSecondaryState
        {
            get => _states.ApplicationSecondaryState;
            private set
            {
                if (_states.ApplicationSecondaryState == value) { return; }
                _states.ApplicationSecondaryState = value;
                CallRegistredObservers(CurrentModification);
            }
        }

        public ModalState ModalState
        {
            get => _states.ModalState;
            private set
            {
                if (_states.ModalState == value) { return; }
                _states.ModalState = value;
                CallRegistredObservers(CurrentModification);
            }
        }

        public void SetApplicationState(ApplicationState state)
        {
            ApplicationState = state;
        }

        public void SetApplicationSecondaryState(ApplicationSecondaryState secondaryState)
        {
            // Either branch stores the given value, so passing None clears the secondary state
            // like any other assignment.
            if (secondaryState != ApplicationSecondaryState.None)
            {
                ApplicationSecondaryState = secondaryState;
            }
            else
            {
                ApplicationSecondaryState = ApplicationSecondaryState.None;
            }
        }

        public void Resume()
        {
            // Observers are notified only if a secondary state was set, because the setter skips
            // unchanged values.
            SetApplicationSecondaryState(ApplicationSecondaryState.None);
        }

        public void SetModalState(ModalState modalState)
        {
            ModalState = modalState;
        }
    }
}
