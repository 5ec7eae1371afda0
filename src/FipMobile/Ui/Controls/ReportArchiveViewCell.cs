/*
 * Builds a list cell for a report archive entry. The picture column shows a fixed PDF icon, and
 * the content column shows the report's file name above its creation date. The icon bytes are read
 * once from an embedded resource in the static constructor. They are then served through a stream
 * factory, so each cell's image source can open its own stream. The cell height is 44 on iOS and
 * 50 on other platforms.
 */
using System;
using System.IO;

using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Properties;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls
{
    public class ReportArchiveViewCell : ArchiveCell
    {
        /// <summary>
        /// On iOS this gives RowHeight 44 + 2 + 2 = 48; on other platforms it gives 54.
        /// </summary>
        private static readonly int MyCellHeight = Device.RuntimePlatform == Device.iOS ? DefCellHeight : 50;
        /// <summary>
        /// The factory is assigned once by the static constructor before any instance or factory
        /// method uses it.
        /// </summary>
        private static readonly Func<Stream> StaticPdfImage;
        public static int RowHeight { get { return MyCellHeight + CellTopPadding + CellBottomPadding; } }

        public ReportArchiveViewCell()
            : base(CreatePictureLayout(MyCellHeight), CreateContentLayout(), MyCellHeight)
        {
            // Empty
        }

        static ReportArchiveViewCell()
        {
            // The resource bytes are loaded a single time for every instance of this cell.
            byte[] pdfImageByte = EmbeddedResources.GetBytes(System.Reflection.Assembly.GetExecutingAssembly(), "pdfReport.png");
            // Each call wraps the same byte array in a new MemoryStream positioned at 0, so no
            // reader ever receives a stream that has already been consumed.
            StaticPdfImage = () => new MemoryStream(pdfImageByte);
        }
        #region Picture Layout
        private static Layout CreatePictureLayout(int cellHeigh)
        {
            // FromStream keeps the factory and calls it whenever it needs the image data.
            Image image = new Image { Aspect = Aspect.AspectFill, Source= Xamarin.Forms.ImageSource.FromStream(StaticPdfImage) };

            RelativeLayout rl = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // The icon fills the cellHeigh square at the origin.
            rl.Children.Add(image, Constraint.Constant(0), Constraint.Constant(0), Constraint.Constant(cellHeigh), Constraint.Constant(cellHeigh));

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
            nameLabel.SetBinding(Label.TextProperty, FileModel.FileNameProperty);

            Label descriptionLabel = new Label
            {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = ContentFontSize
            };
            descriptionLabel.SetBinding(Label.TextProperty, ReportFileModel.DescriptionProperty);

            Label dateLabel = new Label
            {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = DateFontSize,
                    TextColor = Styles.DORLEREXGray
            };
            // The creation date is bound without a converter.
            dateLabel.SetBinding(Label.TextProperty,ReportFileModel.CreationDateProperty);

            // The name is stacked above the date.
            StackLayout contentLayout = new StackLayout();
            contentLayout.Children.Add(nameLabel);
            contentLayout.Children.Add(dateLabel);
            contentLayout.Orientation = StackOrientation.Vertical;
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            return contentLayout;
        }
    }
}
