using System.Windows.Input;
using Xamarin.Forms;

namespace FipMobile.Ui.Utilities
{
    /// <summary>
    /// Manage an image where a tap (single tap recogniser)  is defined.
    /// </summary>
    public class TapImage : Image
    {
        /// <summary>
        /// Tapping the image runs onTapCommand. No command parameter is set on the recognizer.
        /// </summary>
        public TapImage(ICommand onTapCommand)
        {
            var tapRecognizer = new TapGestureRecognizer
            {
                Command = onTapCommand
            };

            GestureRecognizers.Add(tapRecognizer);
        }
    }
}
