/*
 * Base for commands whose work runs off the UI thread. Execute checks CanExecute on the caller's
 * thread, queues ExecuteNotOnMainThread through TaskRunner, and returns.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public abstract class DelegateCommandNotOnMainThread : DelegateCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            TaskRunner.Current.RunNotOnUiThread(() => ExecuteNotOnMainThread(parameter));
        }

        protected abstract void ExecuteNotOnMainThread(object parameter);
    }
}
