/*
 * Wraps another ICommand so that each Execute call passes through a Debounce built with the given
 * delay; when the Debounce runs the action, the optional onClick callback fires first and then the
 * wrapped command. CanExecute and CanExecuteChanged go straight to the wrapped command, so its
 * enablement is unchanged.
 */
using System;
using System.Windows.Input;
using Ralsanex.Mvvm;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// This class improve a command to handle click view.
    /// </summary>
    class ClickViewCommand : ICommand
    {
        private readonly ICommand _inputCommand;
        private readonly Debounce _executeDebounce;
        private readonly Action _onClick;

        public ClickViewCommand(ICommand command, int debounceTimeMs, Action onClick)
            : this(debounceTimeMs, onClick)
        {
            _inputCommand = command;
        }

        /// <summary>
        /// Only reachable through the public constructor, which assigns _inputCommand after this
        /// runs.
        /// </summary>
        private ClickViewCommand(int debounceTimeMs, Action onClick)
        {
            _executeDebounce = new Debounce(debounceTimeMs, false);
            _onClick = onClick;
        }

        public bool CanExecute(object parameter)
        {
            return _inputCommand.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // The closure capturing this parameter goes to the Debounce instead of running at
            // once; ExecuteInternal runs only when the Debounce calls it.
            _executeDebounce.Set(() => ExecuteInternal(parameter));
        }

        private void ExecuteInternal(object parameter)
        {
            if(_onClick != null)
            {
                _onClick();
            }

            _inputCommand.Execute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _inputCommand.CanExecuteChanged += value;
            }

            remove
            {
                _inputCommand.CanExecuteChanged -= value;
            }
        }
    }
}
