/*
 * Base for commands whose work must run on the UI thread. Execute checks CanExecute on the
 * caller's thread, then queues ExecuteOnMainThread through TaskRunner.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public abstract class DelegateCommandOnMainThread : DelegateCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            TaskRunner.Current.RunOnUiThread(() => ExecuteOnMainThread(parameter));
        }

        protected abstract void ExecuteOnMainThread(object parameter);
    }
}
