/*
 * Builds a list cell for a CMax archive entry. A 90-unit square file picture carries a pass/fail
 * badge in its top-right corner. Beside it, four stacked labels show the file name, test
 * configuration, connector and inspection date. Every element binds to properties of the cell's
 * binding context, so the same cell can be reused for different items. Converters turn the raw
 * values into an image, a connector text and a local-time date.
 */
using System;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FipMobile.Ui.Utilities;
using Ralsanex.Fip.Models.Files;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.Controls
{
    public class CMaxArchiveViewCell : ArchiveCell
    {
        private const int PassFailImageSize = 25;

        private static readonly int MyCellHeight = 90;
        /// <summary>
        /// The list row must also include the grid's vertical padding: 90 + 2 + 2 = 94.
        /// </summary>
        public static int RowHeight { get { return MyCellHeight + CellTopPadding + CellBottomPadding; } }

        /// <summary>
        /// Both layouts are built by static factories while the base constructor is called, so each
        /// cell instance gets its own fresh controls.
        /// </summary>
        public CMaxArchiveViewCell()
            : base(CreatePictureLayout(MyCellHeight), CreateContentLayout(), MyCellHeight)
        {
            // Empty
        }


        #region Picture Layout
        private static Layout CreatePictureLayout(int cellHeigh)
        {
            // The decoded picture is cached in memory only.
            CachedImage fileImage = new CachedImage
            {
                    Aspect = Aspect.AspectFill,
                    CacheType = CacheType.Memory
            };
            // The model's picture bytes reach the image through a byte-array-to-ImageSource
            // converter. The one-way binding means the image never writes back.
            fileImage.SetBinding(CachedImage.SourceProperty, new Binding(CMaxArchiveFileModel.FilePictureProperty,
                BindingMode.OneWay, new ByteArrayToImageSourceConverter()));

            Image passFail = new Image { Aspect = Aspect.AspectFill };
            // The pass flag is turned into the badge image by a bool-to-image converter.
            passFail.SetBinding(Image.SourceProperty, CMaxArchiveFileModel.PassProperty, BindingMode.OneWay,
                new BoolToImageSourceConverter());

            RelativeLayout rl = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center
            };
            // The file image is stretched over the full cellHeigh square, starting at the layout
            // origin.
            rl.Children.Add(fileImage, Constraint.Constant(0), Constraint.Constant(0), Constraint.Constant(cellHeigh), Constraint.Constant(cellHeigh));
            // The badge is added after the file image, so it draws on top of it. It sits at x = 90
            // - 25 = 65, so its 25-unit square ends flush with the picture's right edge.
            rl.Children.Add(passFail, Constraint.Constant(cellHeigh - PassFailImageSize), Constraint.Constant(0), Constraint.Constant(PassFailImageSize), Constraint.Constant(PassFailImageSize));

            return rl;
        }
        #endregion

        private static Layout CreateContentLayout()
        {
            Label nameLabel = new Label
            {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Styles.DORLEREXLightBlue,
                    FontSize = TitleFontSize
            };
            // The name binds to the base file model's property, not to a CMax-specific one.
            nameLabel.SetBinding(Label.TextProperty, FileModel.FileNameProperty);

            Label testLabel = new Label
            {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Styles.DarkColor,
                    FontSize = ContentFontSize
            };
            testLabel.SetBinding(Label.TextProperty, CMaxArchiveFileModel.TestConfigurationProperty);

            Label connectorLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Styles.DarkColor,
                FontSize = ContentFontSize,
            };
            connectorLabel.SetBinding(Label.TextProperty, CMaxArchiveFileModel.ConnectorProperty, BindingMode.OneWay,
                new Utilities.BindingConverters.ConnectorTypeConverter());

            Label dateLabel = new Label
            {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = DateFontSize,
                    TextColor = Styles.DORLEREXGray
            };
            // The converter receives the device's local time zone to format the inspection date.
            dateLabel.SetBinding(Label.TextProperty, CMaxArchiveFileModel.InspectionDateProperty, BindingMode.Default, 
                new Ui.Utilities.BindingConverters.TimeFormatBindingConverter(TimeZoneInfo.Local));

            // The order of the Add calls sets the top-to-bottom order: name, test, connector,
            // date.
            StackLayout contentLayout = new StackLayout();
            contentLayout.Children.Add(nameLabel);
            contentLayout.Children.Add(testLabel);
            contentLayout.Children.Add(connectorLabel);
            contentLayout.Children.Add(dateLabel);
            contentLayout.Orientation = StackOrientation.Vertical;
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            return contentLayout;
        }
    }
}
