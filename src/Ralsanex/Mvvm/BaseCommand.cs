using System;
using System.Windows.Input;

namespace Ralsanex.Mvvm {
    public abstract class BaseCommand
        : NotifierObject, ICommand {
        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Bind to a control to update the control's visual state based on this command's
        /// ability to execute.
        /// </summary>
        public virtual void RaiseCanExecuteChanged() {
            // Raised on the UI thread because bound controls update there; it runs inline if
            // already on that thread.
            TaskRunner.Current.RunOnUiThread(() => {
                var handler = CanExecuteChanged;
                if (handler != null) {
                    handler(this, EventArgs.Empty);
                }
            });
        }
    }
}
