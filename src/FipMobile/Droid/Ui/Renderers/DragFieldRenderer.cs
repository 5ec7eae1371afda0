/*
 * Connects a DragField's native view to AndroidDragAndDropManager: every touch first asks the
 * manager to start a drag, and drag events go to the manager with the element's DragObject as the
 * dragged object.
 */
using Android.Content;
using Android.Views;
using FipMobile.Ui.DragAndDrop;
using Xamarin.Forms.Platform.Android;
using FipMobile.Droid.Ui.DragAndDrop;

namespace FipMobile.Droid.Ui.Renderers
{
    class DragFieldRenderer : VisualElementRenderer<DragField>
    {
        public DragFieldRenderer(Context context) : base(context)
        {
        }

        public override bool OnDragEvent(DragEvent e)
        {
            var dragFieldObject = Element.DragObject;
            // With no DragObject the drag event is declined by returning false.
            return dragFieldObject != null && AndroidDragAndDropManager.HandleDrag(Element.DragAnDropManager, dragFieldObject, e, Element);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var result = AndroidDragAndDropManager.StartDrag(this, Element);
            
            if (result)
            {
                return true;
            }
            else
            {
                return base.OnTouchEvent(e);
            }
        }
    }
}
