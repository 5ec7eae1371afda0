/*
 * A one-shot command that closes the top modal page of its assigned Page's navigation. Once it has
 * run it reports it can no longer execute, and it cannot run at all until a Page is set.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace FipMobile.Commands
{
    internal class SimpleCloseCmd : ICommand
    {
        public SimpleCloseCmd(Page page)
        {
            _page = page;
        }

        public SimpleCloseCmd()
        {
            
        }

        public Page Page
        {
            get { return _page; }
            set
            {
                _page = value;
                // Raising CanExecuteChanged lets bound controls query again, because a null Page
                // keeps the command disabled.
                if (CanExecuteChanged != null)
                {
                    this.CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            if (_executed || Page == null)
            {
                return false;
            }
            return true;
        }

        public virtual void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;

            // This is set before the stack check, so the command is used up even when there was no
            // modal page to pop.
            _executed = true;
            if (Page.Navigation.ModalStack.Count > 0)
            {
                Page.Navigation.PopModalAsync();
            }
        }

        public event EventHandler CanExecuteChanged;

        private bool _executed;
        private Page _page;
    }
}
