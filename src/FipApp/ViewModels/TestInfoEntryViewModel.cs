/*
 * Base for one row of test information: a title, a visibility flag, an optional open command and a
 * typed Value supplied by subclasses. SetOpenCommand records the current test through
 * SetCurrentTest. SetCurrentTest calls UnchainCurrentTestProperties for the old test and
 * ChainCurrentTestProperties for the new one, so subclasses attach and detach their listeners in
 * those two methods. The static name constants let bindings and subclasses raise changes by name.
 */
using System.Windows.Input;
using FipApp.Commands;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace FipApp.ViewModels
{
    internal abstract class TestInfoEntryViewModel<TValue> : TestInfoEntryViewModel
    {
        protected TestInfoEntryViewModel(string title) : base(title)
        {
        }

        public abstract TValue Value { get; }
    }

    internal abstract class TestInfoEntryViewModel : BaseViewModel
    {
        public static string PropertyTitle = nameof(Title);
        /// <summary>
        /// This is a literal rather than nameof because Value is declared only on the generic
        /// subclass. Subclasses raise it when their Value changes.
        /// </summary>
        public static string PropertyValue = "Value";
        public static string PropertyOpenCommandVisible = nameof(OpenCommandVisible);
        public static string PropertyIsVisible = nameof(IsVisible);

        private string _title;
        private OpenModalPageCommand _openCommand;
        private bool _openCommandVisible;
        private bool _isVisible;

        public FipTest CurrentTest { get; private set; }

        protected TestInfoEntryViewModel(string title)
        {
            Title = title;
            // Entries start visible, and subclasses hide themselves when their data calls for it.
            IsVisible = true;
        }

        public string Title
        {
            get => _title;
            protected set => ChangeProperty(PropertyTitle, value, ref _title);
        }

        public ICommand OpenCommand => _openCommand;

        public bool OpenCommandVisible
        {
            get => _openCommandVisible;
            protected set => ChangeProperty(PropertyOpenCommandVisible, value, ref _openCommandVisible);
        }

        public bool IsVisible
        {
            get => _isVisible;
            protected set => ChangeProperty(PropertyIsVisible, value, ref _isVisible);
        }

        public virtual void UnsetOpenCommand()
        {
            _openCommand = null;
            OpenCommandVisible = false;
        }

        public virtual void SetOpenCommand(OpenModalPageCommand openCommand, FipTest currentTest)
        {
            // The current test is switched before the command is stored, so
            // ChainCurrentTestProperties already sees the new CurrentTest.
            this.SetCurrentTest(currentTest);
            _openCommand = openCommand;
            // A null command hides the open button, but the current test is still updated.
            OpenCommandVisible = openCommand != null;
        }

        public void SetCurrentTest(FipTest currentTest)
        {
            // Passing the same test again does nothing. Unchain runs only for a non-null old test
            // and Chain only for a non-null new one, so setting null just detaches.
            if (currentTest != CurrentTest)
            {
                if (CurrentTest != null)
                {
                    UnchainCurrentTestProperties();
                }
                CurrentTest = currentTest;
                if (CurrentTest != null)
                {
                    ChainCurrentTestProperties();
                }
            }
        }

        protected abstract void ChainCurrentTestProperties();

        protected abstract void UnchainCurrentTestProperties();
    }
}
