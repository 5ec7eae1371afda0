/*
 * Base for commands whose availability follows the test binder. Every property change reported
 * through TestsBinder re-evaluates the derived class's CanExecute(). Only when that result differs
 * from Enabled does it update Enabled, with a property notification, and raise CanExecuteChanged.
 * Execute(object) runs the derived action and then re-evaluates, so state changed by the action
 * shows at once. The ICommand parameter is ignored in both directions.
 */
using System.Windows.Input;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Mvvm;

namespace FipApp.Commands
{
    abstract internal class ChangeStateCommand : NotifierObject, ICommand
    {
        public static string PropertyEnabled = "Enabled";
        public static string PropertyTitle = "Title";

        protected readonly TestsBinder TestsBinder;
        protected readonly IConnectionService ConnectionService;

        private bool _enabled;
        private string _title;

        /// <summary>
        /// Enabled starts false and is not evaluated here; it first changes on a binder
        /// notification or after Execute.
        /// </summary>
        protected ChangeStateCommand(TestsBinder testsBinder, IConnectionService connectionService, string title)
        {
            TestsBinder = testsBinder;
            ConnectionService = connectionService;
            Title = title;

            TestsBinder.Initialize(propertyName =>
            {
                Refresh();
            });
        }

        public string Title
        {
            get { return _title; }
            private set
            {
                ChangeProperty(PropertyTitle, value, ref _title);
            }
        }

        public event System.EventHandler CanExecuteChanged;

        protected virtual void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null) handler(this, System.EventArgs.Empty);
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            private set
            {
                ChangeProperty(PropertyEnabled, value, ref _enabled);
            }
        }

        /// <summary>
        /// Comparing before assigning keeps CanExecuteChanged from firing when nothing changed;
        /// e.g. CanExecute() returning true while Enabled is already true returns without any
        /// event.
        /// </summary>
        private void Refresh()
        {
            var canExecute = CanExecute(null);
            if(canExecute == Enabled)
            {
                return;
            }

            Enabled = canExecute;
            RaiseCanExecuteChanged();
        }

        abstract protected bool CanExecute();
        abstract protected void Execute();

        public bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        public void Execute(object parameter)
        {
            Execute();

            //Refresh to update CanExecute value
            Refresh();
        }
    }
}
