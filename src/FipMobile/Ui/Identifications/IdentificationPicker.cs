/*
 * A Picker that raises OkButtonClicked, with itself as sender, when OnOkButtonClicked is called.
 */
using System;
using Xamarin.Forms;

namespace FipMobile.Ui.Identifications
{
    public class IdentificationPicker : Picker
    {
        public event EventHandler OkButtonClicked;
        public virtual void OnOkButtonClicked()
        {
            OkButtonClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
