/*
 * Holds the three current state values (modal, primary and secondary application state) in
 * volatile fields, so a read from any thread sees the latest write. Only code in the same assembly
 * can set them, and Copy makes a detached snapshot.
 */
using Ralsanex.Mvvm;

namespace FipApp.States
{
    class ApplicationStates : NotifierObject
    {
        volatile ModalState _modalState;

        volatile ApplicationState _applicationState;

        volatile ApplicationSecondaryState _applicationSecondaryState;

        /// <summary>
        /// The snapshot is a separate object that later changes to this one do not affect.
        /// StatesBinder relies on this to keep the previous states. Each field is read on its own,
        /// so volatile keeps each value current but does not tie the three reads together.
        /// </summary>
        public ApplicationStates Copy()
        {
            return new ApplicationStates
            {
                ModalState = ModalState,
                ApplicationState = ApplicationState,
                ApplicationSecondaryState = ApplicationSecondaryState
            };
        }

        public ModalState ModalState
        {
            get => _modalState;

            internal set => _modalState = value;
        }

        public ApplicationState ApplicationState
        {
            get => _applicationState;

            internal set => _applicationState = value;
        }

        public ApplicationSecondaryState ApplicationSecondaryState
        {
            get => _applicationSecondaryState;

            internal set => _applicationSecondaryState = value;
        }
    }
}
