/*
 * A bare View that carries an ICmaxDrawable in Source and a DrawingContextBase. Every Source set
 * raises a Source property change, even when the value is unchanged.
 */
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Tests;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    public class FiberImage : View
    {
        public static string PropertySource = nameof(Source);

        public DrawingContextBase DrawingContext { get; set; } = null;

        private ICmaxDrawable _source;

        public ICmaxDrawable Source 
        {
            get => _source;
            set 
            {
                _source = value;
                OnPropertyChanged(nameof(Source));
            }
        }
    }
}
