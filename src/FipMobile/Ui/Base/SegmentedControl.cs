/*
 * A view that draws nothing itself and carries bindable colors, a max-line count and a
 * SegmentedViewModel. The view model is taken from the binding context each time that context
 * changes. Each size allocation increments the view model's UpdateCount, so every layout pass
 * reaches the view model through that counter.
 */
using FipMobile.ViewModels.Ui;
using Xamarin.Forms;

namespace FipMobile.Ui.Base
{
    class SegmentedControl : View
    {
        /// <summary>
        /// Defaults apply until a binding or setter overrides them: light blue primary, one line,
        /// white secondary and silver disabled.
        /// </summary>
        public static readonly BindableProperty PropertyPrimaryColor = BindableProperty.Create(nameof(PrimaryColor), typeof(Color), typeof(SegmentedControl), Styles.DORLEREXLightBlue);
        public static readonly BindableProperty PropertySetMaxLines = BindableProperty.Create(nameof(SetMaxLines), typeof(int), typeof(SegmentedControl), 1);
        public static readonly BindableProperty PropertySecondaryColor = BindableProperty.Create(nameof(SecondaryColor), typeof(Color), typeof(SegmentedControl), Color.White);
        public static readonly BindableProperty PropertyDisabledColor = BindableProperty.Create(nameof(DisabledColor), typeof(Color), typeof(SegmentedControl), Color.Silver);

        /// <summary>
        /// Has no default value, so it stays null until a SegmentedViewModel binding context
        /// arrives.
        /// </summary>
        public static readonly BindableProperty PropertyViewModel = BindableProperty.Create(nameof(ViewModel), typeof(SegmentedViewModel), typeof(SegmentedControl));

        public SegmentedViewModel ViewModel
        {
            get => (SegmentedViewModel)GetValue(PropertyViewModel);
            // Private, because it is only ever assigned from OnBindingContextChanged.
            private set => SetValue(PropertyViewModel, value);
        }

        public Color PrimaryColor
        {
            get => (Color)GetValue(PropertyPrimaryColor);
            set => SetValue(PropertyPrimaryColor, value);
        }

        public int SetMaxLines
        {
            get => (int)GetValue(PropertySetMaxLines);
            set => SetValue(PropertySetMaxLines, value);
        }

        public Color SecondaryColor
        {
            get => (Color)GetValue(PropertySecondaryColor);
            set => SetValue(PropertySecondaryColor, value);
        }

        public Color DisabledColor
        {
            get => (Color)GetValue(PropertyDisabledColor);
            set => SetValue(PropertyDisabledColor, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as-cast yields null when the binding context is null or of another type, which
            // clears the view model.
            ViewModel = BindingContext as SegmentedViewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Requires a SegmentedViewModel binding context before the first layout, since
            // ViewModel is dereferenced here.
            ViewModel.UpdateCount++;
        }
    }
}
