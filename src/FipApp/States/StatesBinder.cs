/*
 * Observes ApplicationStatesSubject and forwards each change to two optional callbacks. One is a
 * property-changed delegate subscribed on the shared states object; the other is OnSubjectChange,
 * which receives the previous and new states. The subject passes its live object, so the binder
 * keeps its own snapshot of the previous states, taken at construction and refreshed after each
 * notification. Nothing is received until Initialize registers the binder, and Dispose
 * unsubscribes and unregisters it.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.ViewModels;

namespace FipApp.States
{
    class StatesBinder : Binder<ApplicationStates>, IStatesObserver
    {
        private Binder.DelegateOnPropertyChanged _onPropertyChanged;
        private OnSubjectChange _onSubjectChange;
        private ApplicationStates _oldStates;

        public delegate void OnSubjectChange(ApplicationStates oldStates, ApplicationStates newStates);

        public ApplicationStatesSubject ApplicationStatesSubject { get; private set; }
        public ApplicationStates CurrentStates => ApplicationStatesSubject.CurrentModification;

        public StatesBinder(ApplicationStatesSubject applicationStatesSubject)
        {
            ApplicationStatesSubject = applicationStatesSubject;
            // The ?. leaves _oldStates null if the subject has no current object yet.
            _oldStates = ApplicationStatesSubject.CurrentModification?.Copy();
        }

        public void Initialize(Binder.DelegateOnPropertyChanged onPropertyChanged, OnSubjectChange onSubjectChange)
        {
            _onPropertyChanged = onPropertyChanged;
            _onSubjectChange = onSubjectChange;
            ApplicationStatesSubject.RegisterObserver(this);
        }

        public void Initialize(OnSubjectChange onSubjectChange)
        {
            Initialize(null, onSubjectChange);
        }

        public void Initialize(Binder.DelegateOnPropertyChanged onPropertyChanged)
        {
            Initialize(onPropertyChanged, null);
        }

        public void SubjectChange(ApplicationStates source)
        {
            Subscribe(source, _onPropertyChanged);
            // Runs before _oldStates is replaced, so the callback gets the earlier snapshot next
            // to the live new object. On the first change, that snapshot is the one copied in the
            // constructor.
            _onSubjectChange?.Invoke(_oldStates, source);

            if (source != null)
            {
                // A null source leaves the previous snapshot in place.
                _oldStates = source.Copy();
            }
        }

        public void Dispose()
        {
            Unsubscribe();
            ApplicationStatesSubject.UnregisterObserver(this);
        }
    }
}
