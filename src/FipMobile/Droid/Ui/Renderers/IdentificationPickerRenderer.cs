/*
 * Replaces the stock picker popup with a dialog holding a NumberPicker over the element's items.
 * Tapping the native control builds the dialog, marks the element focused and shows the dialog. OK
 * writes the wheel's index into SelectedIndex, shows that item's text and clears focus; for an
 * IdentificationPicker it also calls OnOkButtonClicked. Cancel does nothing itself, and any
 * dismissal clears focus again.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Picker = Xamarin.Forms.Picker;
using FipMobile.Ui.Identifications;

namespace FipMobile.Droid.Ui.Renderers
{
    // Picker renderer that shows the items in a number picker dialog and
    // notifies an IdentificationPicker when the OK button is pressed.
    public class IdentificationPickerRenderer : PickerRenderer
    {
        private AlertDialog dialog;  // Required to prevent dialog picker reopening if the app closes whilst open.

        IElementController ElementController => Element;

        public IdentificationPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Subscribes only on the first attach (no old element), so the click handler is not
            // added twice.
            if (e.NewElement == null || e.OldElement != null)
            {
                return;
            }

            Control.Click += Control_Click;
        }

        protected override void Dispose(bool disposing)
        {
            Control.Click -= Control_Click;

            base.Dispose(disposing);
        }

        void Control_Click(object sender, EventArgs e)
        {
            var model = Element;

            var picker = new NumberPicker(Context);

            // With no items the wheel is left unconfigured, and OK then writes its current value
            // as SelectedIndex.
            if (model.Items != null && model.Items.Any())
            {
                picker.MaxValue = model.Items.Count - 1;
                picker.MinValue = 0;
                picker.SetDisplayedValues(model.Items.ToArray());
                picker.WrapSelectorWheel = false;
                // Set after the range and wrap settings; with wrapping off, Android clamps an
                // out-of-range index such as -1 (nothing selected) to 0.
                picker.Value = model.SelectedIndex;
                // Blocking descendant focus keeps the wheel's inner text field from taking focus
                // and opening the keyboard.
                picker.DescendantFocusability = DescendantFocusability.BlockDescendants;
            }

            var layout = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            layout.AddView(picker);

            ElementController.SetValueFromRenderer(VisualElement.IsFocusedProperty, true);

            var builder = new AlertDialog.Builder(Context);
            builder.SetView(layout);
            builder.SetTitle(model.Title ?? "");
            builder.SetNegativeButton(FipResources.Get("General_Cancel"), (s, a) =>
            {
            });

            builder.SetPositiveButton(FipResources.Get("General_OK"), (s, a) =>
            {
                // SetValueFromRenderer updates the Forms element without the change being pushed
                // back through this renderer.
                ElementController.SetValueFromRenderer(Picker.SelectedIndexProperty, picker.Value);
                if (Element != null)
                {
                    if (model.Items.Count > 0 && Element.SelectedIndex >= 0)
                    {
                        Control.Text = model.Items[Element.SelectedIndex];
                    }

                    ElementController.SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                }

                if (Element is IdentificationPicker)
                {
                    ((IdentificationPicker)Element).OnOkButtonClicked();
                }
            });

            dialog = builder.Create();

            dialog.DismissEvent += (ssender, args) =>
            {
                if (ElementController != null)
                {
                    ElementController.SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                }
            };
            dialog.Show();
        }
    }
}
