/*
 * Helpers that climb to the top View ancestor, judge orientation from that ancestor's size, and
 * search layouts depth-first for a child of a given type.
 */
using Xamarin.Forms;

namespace FipMobile.ViewExtension
{
    static class RootParentExtension
    {
        public static View GetRootParentView(this View view)
        {
            // Climbing stops at the first parent that is not a View, such as a page, or at a null
            // parent.
            if (!(view.Parent is View parent))
                return view;

            return parent.GetRootParentView();
        }

        public static bool IsPortraitMode(this View view)
        {
            var parent = view.GetRootParentView();
            // Equal width and height, including both 0 before layout, count as not portrait.
            return parent.Width < parent.Height;
        }

        /// <summary>
        /// Each child is tested before its own children, so the first match in depth-first order is
        /// returned. If nothing matches, the result is null.
        /// </summary>
        public static TChildrenType GetChildrenOfType<TChildrenType>(this Layout<View> layout) where TChildrenType : View
        {
            foreach (var child in layout.Children)
            {
                if (child is TChildrenType childrenType)
                    return childrenType;

                if(child is Layout<View> childLayout)
                {
                    var found = childLayout.GetChildrenOfType<TChildrenType>();
                    if (found != null)
                        return found;
                }
            }

            return default(TChildrenType);
        }
    }
}
