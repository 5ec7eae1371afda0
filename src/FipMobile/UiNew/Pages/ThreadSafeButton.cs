/*
 * Takes its binding context as an ICommand and, rather than binding Command directly, wraps it in
 * a new Command that calls Execute. CanExecute is mirrored into IsEnabled on the main thread
 * whenever the source command raises CanExecuteChanged. Subclasses can change where the command
 * comes from and how enabling is applied.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    // this class is needed because the default Button.Clicked uses the THREAD_ID, which fails if the application was started with dalvikvm and pthread disabled
    internal class ThreadSafeButton : Button
    {
        ICommand _command;
        public ThreadSafeButton()
        {
            // Stays disabled until a command is attached and reports that it can execute.
            IsEnabled = false;
        }

        public void SetCommandBinding<TViewModel>(Expression<Func<TViewModel, object>> bindingFunc)
        {
            
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var command = GetCommand();
            // The same command needs no rewiring; returning here also avoids subscribing twice.
            if (command == _command)
                return;

            if (_command != null)
            {
                Command = null;
                _command.CanExecuteChanged -= CommandOnCanExecuteChanged;
            }

            _command = command;

            if (_command != null)
            {
                Command = new Command(_command.Execute);
                // Evaluates the current state once, then subscribes for later changes.
                CommandOnCanExecuteChanged(this, EventArgs.Empty);
                _command.CanExecuteChanged += CommandOnCanExecuteChanged;
            }
            else 
                SetIsEnabled(false);
        }

        protected virtual ICommand GetCommand()
        {
            return BindingContext as ICommand;
        }

        void CommandOnCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // An exception from CanExecute is logged and leaves IsEnabled unchanged.
                try
                {
                    SetIsEnabled(_command.CanExecute(null));
                }
                catch (Exception exception)
                {
                    Ralsanex.Mvvm.Log.LogException(this, exception);
                }
            });
        }

        protected virtual void SetIsEnabled(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
