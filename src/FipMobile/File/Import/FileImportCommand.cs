/*
 * Abstract ICommand for import actions that also carries a Page and an Executed callback set by
 * the owner. CanExecuteChanged is declared but never raised here.
 */
using System;
using System.Windows.Input;
using Ralsanex.Fip.Api.FipKey.Models;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.File.Import
{
    public abstract class FileImportCommand : ICommand
    {
        public Action Executed { get; set; }

        public Page Page { get; set; }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public event EventHandler CanExecuteChanged;
    }
}
