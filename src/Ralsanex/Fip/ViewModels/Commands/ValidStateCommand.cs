/*
 * Base ICommand with bindable Enabled and Text properties, where Enabled decides CanExecute.
 * CanExecute refreshes the state first. With no validity callback, or when the callback returns
 * true, it calls EnableState, otherwise DisableState, and subclasses override these to set
 * Enabled. Changing Enabled raises CanExecuteChanged, which is always dispatched to the UI thread.
 */
using System;
using System.Windows.Input;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public abstract class ValidStateCommand : NotifierObject, ICommand
    {
        public static string PropertyEnabled = "Enabled";
        public static string PropertyText = "Text";

        private bool _enabled;
        private string _text;
        private Func<ValidStateCommand, bool> _inValidState;

        #region EventHandler

        public event EventHandler CanExecuteChanged;

        #endregion

        #region ICommand implementation

        public abstract void Execute(object parameter);

        #endregion

        #region Properties

        public string Text
        {
            get { return _text; }
            set { ChangeProperty(PropertyText, value, ref _text); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // CanExecuteChanged is raised only when ChangeProperty returns true, so setting
                // the same value twice notifies once.
                if (ChangeProperty(PropertyEnabled, value, ref _enabled))
                    RaiseCanExecuteChanged();
            }
        }

        #endregion

        public virtual void RaiseCanExecuteChanged()
        {
            TaskRunner.Current.RunOnUiThread(() =>
            {
                // The handler is read inside the UI-thread action, so it notifies the subscribers
                // present when the action runs.
                var handler = CanExecuteChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            });
        }

        public virtual bool CanExecute(object parameter)
        {
            RefreshState();
            return Enabled;
        }

        protected void RefreshState()
        {
            // A null callback counts as valid, so by default the refresh goes to EnableState.
            if ((_inValidState == null) || _inValidState(this))
                EnableState();
            else
                DisableState();
        }

        protected virtual void EnableState()
        {
            Enabled = true;
        }

        protected virtual void DisableState()
        {
            Enabled = false;
        }

        /// <summary>
        /// Passing null removes the callback, and RefreshState then always calls EnableState.
        /// </summary>
        public void SetValidStateCallback(Func<ValidStateCommand, bool> inValidState)
        {
            _inValidState = inValidState;
        }
    }
}
