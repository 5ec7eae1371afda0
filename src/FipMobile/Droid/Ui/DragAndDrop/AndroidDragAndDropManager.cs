/*
 * Bridges Android drag-and-drop to a cross-platform DragAndDropManager. StartDrag asks the drag
 * object to begin and, if it agrees, starts a native drag that uses an empty clip and a shadow of
 * the view. HandleDrag maps each DragEvent action either to a manager call or to a fixed answer.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using FipMobile.Ui.Base;
using FipMobile.Ui.DragAndDrop;

namespace FipMobile.Droid.Ui.DragAndDrop
{
    public static class AndroidDragAndDropManager
    {
        public static bool StartDrag(View view, FipMobile.Ui.DragAndDrop.DragField dragField)
        {
            if (dragField.DragObject.StartDrag(dragField))
            {
                // The clip carries no data; only the drag object and the manager act on the drag.
                ClipData data = Android.Content.ClipData.NewPlainText("", "");
                // The native start result is ignored; true is returned once the drag object has
                // accepted.
                StartDragAndDrop(view, data, new View.DragShadowBuilder(view), null, 0);
                return true;
            }
            return false;
        }


        static bool StartDragAndDrop (View view, ClipData data, View.DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
        {
            // API 24 and later use StartDragAndDrop; earlier versions use the older StartDrag.
            if ((int)Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.N)
            {
                return view.StartDragAndDrop(data, shadowBuilder, myLocalState, flags);
            }
            return view.StartDrag(data, shadowBuilder, myLocalState, flags);
        }

        public static bool HandleDrag (FipMobile.Ui.DragAndDrop.DragAndDropManager manager, IDropZone dropZone, DragEvent e, Xamarin.Forms.View dropZoneView)
        {
            DragAction dragAction = e.Action;
            if (dragAction == DragAction.Started)
            {
                // The answer to Started decides whether Android sends this view the later events
                // of this drag.
                return manager.CanDrop(dropZone);
            }
            if (dragAction == DragAction.Entered)
            {
                return true;
            }
            if (dragAction == DragAction.Exited)
            {
                return true;
            }

            if (dragAction == DragAction.Drop)
            {
                return manager.AcceptDrop(dropZone, dropZoneView);
            }
            if (dragAction != DragAction.Ended)
            {
                return false;
            }
            // Ended returns true when CancelDrop reports false; any other action, such as a
            // location update, returns false.
            return !manager.CancelDrop(dropZone);
        }
    }
}
