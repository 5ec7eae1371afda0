namespace FipMobile.Droid.Ui.Renderers
{
    partial class SegmentedControlRenderer
    {
        private sealed partial class MyRadioButton
        {
            /// <summary>
            /// Colours the button as its segment stands (disabled, selected or not) with the control's colours.
            /// </summary>
            public void SetupColors()
            {
                // Only the text colour follows the segment state. The background is chosen once,
                // in the constructor.
                RefreshTextColor();
            }
        }
    }
}
