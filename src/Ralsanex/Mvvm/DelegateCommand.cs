/*
 * ICommand wrapper around an Action and a Func<bool> predicate. Execute runs the action only when
 * the predicate currently returns true, and the command parameter is ignored. NullCommand is a
 * shared instance that can never execute.
 */
using System;
using System.Windows.Input;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// Public base delegate command class.
    /// </summary>
    public class DelegateCommand : BaseCommand {
        public static ICommand NullCommand { get; private set; }

        public Action ExecuteAction { get; set; }
        protected Func<bool> CanExecuteFunc { get; set; }

        static DelegateCommand() {
            NullCommand = new DelegateCommand();
        }

        public DelegateCommand() {
            ExecuteAction = null;
            CanExecuteFunc = () => false;
        }

        public DelegateCommand(Action executeAction)
            : this(executeAction, true) {}

        public DelegateCommand(Action executeAction, bool canExecuteStartValue)
            : this(executeAction, () => canExecuteStartValue) {}

        public DelegateCommand(Action executeAction, Func<bool> canExecute) {
            ExecuteAction = executeAction;
            CanExecuteFunc = canExecute;
        }

        /// <summary>
        /// A change replaces any custom predicate with a constant one, so the original Func stops
        /// being consulted. If the current result already matches, no CanExecuteChanged is raised.
        /// </summary>
        public virtual void ChangeCanExecute(bool canExecute) {
            if (CanExecuteFunc() == canExecute) {
                return;
            }

            Func<bool> func = () => canExecute;
            CanExecuteFunc = func;
            RaiseCanExecuteChanged();
        }

        public override bool CanExecute(object parameter) {
            return CanExecuteFunc();
        }

        public override void Execute(object parameter) {
            if (CanExecute(parameter)) {
                ExecuteAction();
            }
        }
    }
}
