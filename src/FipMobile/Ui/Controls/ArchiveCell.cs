/*
 * Defines a base list cell that shows a square picture to the left of a content layout. Subclasses
 * pass in a picture layout, a content layout and a height. The cell places them in a one-row,
 * two-column grid and makes that grid the cell's view. Font sizes use the platform's named sizes
 * on iOS and fixed values elsewhere, so every derived cell shares the same text scale.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.Controls
{
    public abstract class ArchiveCell : ViewCell
    {
        protected const int DefCellHeight = 44;
        protected const int CellTopPadding = 2;
        protected const int CellBottomPadding = 2;
        protected const int SpaceBetweenImageAndText = 10;
        protected static readonly double TitleFontSize= Device.RuntimePlatform == Device.iOS
            ? Device.GetNamedSize(NamedSize.Medium, typeof (Label))
            : 16;
        protected static readonly double ContentFontSize = Device.RuntimePlatform == Device.iOS
            ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
            : 13;
        protected static readonly double DateFontSize = Device.RuntimePlatform == Device.iOS
            ? Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            : 10;

        protected static readonly double HeightRequestScale = Device.RuntimePlatform == Device.iOS
            ? 1.1
            : 1.4;

        protected Grid CellGrid;

        public int CellHeight { get; private set; }

        protected ArchiveCell(Layout pictureLayout, Layout contentLayout, int cellHeight)
        {
            CellHeight = cellHeight;
            CellGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // The row is auto-sized, so its height follows the taller of the picture
                        // and the content rather than cellHeight.
                        Height = new GridLength(cellHeight, GridUnitType.Auto)
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // The picture column is exactly cellHeight wide, so a picture of
                        // cellHeight by cellHeight fills it as a square; for example, 90 for the
                        // CMax cell.
                        Width = new GridLength(cellHeight, GridUnitType.Absolute)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                },
                ColumnSpacing = SpaceBetweenImageAndText,
                Padding = new Thickness(CellTopPadding, CellBottomPadding, 0, CellBottomPadding)
            };
            View = CellGrid;
            // Picture goes in column 0 and content in column 1, both in row 0.
            CellGrid.Children.Add(pictureLayout, 0, 0);
            CellGrid.Children.Add(contentLayout, 1, 0);
        }
    }
}
