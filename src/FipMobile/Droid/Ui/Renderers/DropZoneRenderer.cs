/*
 * Forwards native drag events over a DropZone to AndroidDragAndDropManager, passing the zone as
 * both the target object and the element; with no element attached the event is declined.
 */
using Android.Content;
using Android.Views;
using FipMobile.Droid.Ui.DragAndDrop;
using FipMobile.Ui.DragAndDrop;
using Xamarin.Forms.Platform.Android;

namespace FipMobile.Droid.Ui.Renderers
{
    class DropZoneRenderer : VisualElementRenderer<DropZone>
    {
        public DropZoneRenderer(Context context) : base(context)
        {
        }

        public override bool OnDragEvent(DragEvent e)
        {
            if (Element == null)
            {
                return false;
            }

            return AndroidDragAndDropManager.HandleDrag(Element.DragAnDropManager, Element, e, Element);
        }
    }
}
