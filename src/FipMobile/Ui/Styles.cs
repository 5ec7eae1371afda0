/*
 * Central sizes and colours for the mobile UI, plus factory methods for thin horizontal separator
 * lines.
 */
using Xamarin.Forms;

namespace FipMobile.Ui
{
    static class Styles
    {
        public const double RowHeight = 20;
        public const double SmallestBorder = 0.75;
        public const double TitleHeight = 25;
        public const int BatteryHeight = 26;
        
        public const int SideControlWidth = 20;
        public const int Spacing = 5;

        public const int FocusWidth = 20;
        public const int FocusOffset = 25;

        public static readonly Color AndroidLollipopAccentDarkBlue = Color.FromRgb(0, 153, 204);
        public static readonly Color AndroidLollipopAccentLightBlue = Color.FromRgb(51, 181, 229);
        public static readonly Color DarkColor = Color.FromRgb(0, 0, 0);
        public static readonly Color DORLEREXLightBlue = Color.FromRgb(0, 174, 239);
        /// <summary>
        /// Static fields initialise in text order, so these aliases must stay below
        /// DORLEREXLightBlue; moved above it, they would read the default Color.
        /// </summary>
        public static readonly Color DescriptionColor = DORLEREXLightBlue;
        public static readonly Color EditColor = DORLEREXLightBlue;
        public static readonly Color DORLEREXMediumBlue = Color.FromRgb(0, 105, 170);
        public static readonly Color DORLEREXDarkBlue = Color.FromRgb(0, 58, 99);
        public static readonly Color DORLEREXGray = Color.FromRgb(147, 149, 152);
        public static readonly Color DORLEREXYellow = Color.FromRgb(255, 196, 37);
        public static readonly Color DORLEREXGreen = Color.FromRgb(125, 194, 66);

        public static readonly Color FailColor = Color.FromRgb(236, 32, 40);
        public static readonly Color FirstTitleColor = DORLEREXLightBlue;
        public static readonly Color FocusPassColor = Color.FromRgb(125, 194, 66);
        /// <summary>
        /// The integer FromRgba overload divides each channel by 255, so an alpha of 40 gives about
        /// 0.16 opacity.
        /// </summary>
        public static readonly Color HighlightColor = Color.FromRgba(144, 238, 144, 40);
        public static readonly Color InAnalysisColor = Color.FromRgb(50, 50, 50);
        public static readonly Color LightColor = Color.FromRgb(255, 255, 255);
        public static readonly Color NotAnalysedColor = Color.FromRgb(131, 131, 131);
        public static readonly Color PassColor = Color.FromRgb(0, 200, 0);
        public static readonly Color SecondTitleColor = Color.FromRgb(255, 255, 255);
        public static readonly Color UnHighlightedColor = Color.Transparent;
        /// <summary>
        /// EditColor is itself DORLEREXLightBlue, so ValueColor resolves to the same light blue.
        /// </summary>
        public static readonly Color ValueColor = EditColor;

        /// <summary>
        /// Default separator in DORLEREXLightBlue.
        /// </summary>
        public static View CreateSeparator()
        {
            return CreateSeparator(DORLEREXLightBlue);
        }
        /// <summary>
        /// A BoxView SmallestBorder (0.75) units tall that stretches across the available width.
        /// </summary>
        public static View CreateSeparator(Color color)
        {
            return new BoxView
                   {
                       Color = color,
                       HeightRequest = SmallestBorder,
                       HorizontalOptions = LayoutOptions.FillAndExpand
                   };
        }
    }
}
