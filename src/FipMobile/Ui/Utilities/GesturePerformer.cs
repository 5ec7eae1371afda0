/*
 * Keeps at most one command per gesture type and runs it on request, passing the GesturePerformer
 * itself as the command parameter to both CanExecute and Execute.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace FipMobile.Ui.Utilities
{
    // This class is used to represent and respond to specific gestures.
    class GesturePerformer
    {
        private readonly Dictionary<GestureType, ICommand> _gestures;

        public GesturePerformer()
        {
            _gestures = new Dictionary<GestureType, ICommand>();
        }

        public void AddGesture(GestureType gesture, ICommand gestureCommand)
        {
            // Registering a gesture again replaces its command rather than throwing.
            _gestures[gesture] = gestureCommand;
        }

        public void RemoveGesture(GestureType gesture)
        {
            _gestures.Remove(gesture);
        }

        public bool SupportGesture(GestureType gesture)
        {
            return _gestures.ContainsKey(gesture);
        }

        public void PerformGesture(GestureType gesture)
        {
            // Unregistered gestures and commands whose CanExecute is false are ignored silently.
            if (!_gestures.TryGetValue(gesture, out ICommand gestureCommand) || !gestureCommand.CanExecute(this))
            {
                return;
            }

            gestureCommand.Execute(this);
        }
    }
}
