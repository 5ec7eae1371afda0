/*
 * Helpers that walk the Xamarin.Forms element tree upward to find enclosing pages, then read
 * toolbar items, the root navigation page or the orientation from them.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace FipMobile.Extensions
{
    public static class XamarinFormsExtensions
    {
        public static IList<ToolbarItem> GetTopParentToolbars(this Page page)
        {
            var retVal = (Page)page;
            var parent = page.Parent;

            // Keeps the last Page met, so the result is the outermost page ancestor, or the page
            // itself when it has none.
            while (parent != null)
            {
                if (parent is Page)
                {
                    retVal = parent as Page;
                }

                parent = parent.Parent;
            }

            return retVal.ToolbarItems;
        }

        public static Page RootPage(this VisualElement element)
        {
            // Throws when the navigation stack is empty.
            return element.Navigation.NavigationStack[0];
        }

        public static Page GetParentPage(this VisualElement element)
        {
            Element parent = element;
            while (parent != null)
            {
                var page = parent as Page;
                if (page != null)
                    return page;
                parent = parent.Parent;
            }

            return null;
        }

        public static bool IsOrientationPortrait(this VisualElement element)
        {
            var page = element.GetParentPage();
            if (page == null)
                return true;
            // Equal sides, as when both are unset before layout, count as landscape; a 400 by 800
            // page is portrait.
            return page.Width < page.Height;
        }
    }
}
