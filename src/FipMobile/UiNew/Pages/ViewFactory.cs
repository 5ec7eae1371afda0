using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    /// <summary>
    /// Responsible for creating app UI
    /// It contains only methods for UI resolving
    /// </summary>
    internal class ViewFactory : Factory
    {
        public ViewFactory(IIoc kernel) : base(kernel)
        {
        }

        public TPage GetPage<TPage>() where TPage : Page
        {
            return Get<TPage>();
        }

        public TView GetView<TView>() where TView : View
        {
            return Get<TView>();
        }

        /// <summary>
        /// No Page or View constraint, so this also resolves non-visual types.
        /// </summary>
        public TView GetLogicView<TView>()
        {
            return Get<TView>();
        }
    }
}
