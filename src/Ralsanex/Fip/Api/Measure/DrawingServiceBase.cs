/*
 * Provides the shared image operations of the drawing service. A single Current instance is
 * created in the static constructor, and abstract hooks handle platform-specific decoding and
 * cropping. ExtractFiberImage cuts a fixed square around a fiber's position, clamped inside the
 * image. CreateConnectorImage computes offsets for three connector sections, scales sizes and
 * positions by ConnectorImageScale, and draws the scaled sections onto a drawing context.
 */
using System;

using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.Measure
{
    internal abstract class DrawingServiceBase : IDrawingService
    {
        public const int SfWidth = 276;
        public const int SfHeight = 276;

        public const int MfWidth = 2560;
        public const int MfHeight = 1920;

        /// <summary>
        /// Side in pixels of the square cut around each fiber; half of it, 184, is the margin on
        /// each side of the fiber centre.
        /// </summary>
        public const int MpoSingleFiberImageSize = 368;
        public const double ConnectorImageScale = 0.33;

        /// <summary>
        /// Set by the static constructor to a DrawingService; derived types can replace it through
        /// the protected setter.
        /// </summary>
        public static IDrawingService Current { get; protected set; }

        static DrawingServiceBase()
        {
            Current = new DrawingService();
        }

        protected DrawingServiceBase() { }


        public abstract ICmaxDrawable GetMfCaptureImage(byte[] imageBytes);
        public abstract ICmaxDrawable GetLiveVideoImage(byte[] imageBytes);
        public abstract ICmaxDrawable GetLiveVideoImageFromJpeg(byte[] imageBytes, int imageSize, int offset);
        public abstract object GetLiveVideoReference(byte[] imageBytes);
        public abstract void UpdateLiveVideoReference(byte[] imageBytes);
        protected abstract DrawingImage ExtractFiber(DrawingImage image, int x, int y, int w, int h);


        /// <summary>
        /// Centres a 368-pixel square on the fiber, then clamps it into the image. On a 2560-wide
        /// image, PositionX 100 gives x = -84, raised to 0, and PositionX 2500 gives 2316, capped
        /// at 2192. Max runs after Min, so an image narrower than the square yields x = 0. A
        /// gray-scale buffer, when present, is cropped directly; otherwise the abstract
        /// ExtractFiber crops, and the temporary image is disposed after conversion.
        /// </summary>
        public ICmaxDrawable ExtractFiberImage(MpoFiber fiber, ICmaxDrawable image, bool addWatermark)
        {
            var drawingImage = image.ToDrawingImage();
            var upperMargin = MpoSingleFiberImageSize / 2;
            var x = fiber.PositionX - upperMargin;
            var y = fiber.PositionY - upperMargin;
            var maxX = drawingImage.Size.Width - MpoSingleFiberImageSize;
            var maxY = drawingImage.Size.Height - MpoSingleFiberImageSize;

            x = Math.Min(maxX, x);
            y = Math.Min(maxY, y);

            x = Math.Max(0, x);
            y = Math.Max(0, y);
            
            var buf = drawingImage.GrayScaleBuffer;
            if(buf != null)
            {
                return DrawingImage.CreateWithGrayScale(
                    buf.ExtractBuffer(new System.Drawing.Rectangle(x, y, MpoSingleFiberImageSize, MpoSingleFiberImageSize)), false
                    ).ToDrawable();
            }

            using (var fiberImage = ExtractFiber(drawingImage, x, y, MpoSingleFiberImageSize, MpoSingleFiberImageSize))
            {
                if (!addWatermark)
                {
                    return fiberImage.ToDrawable();
                }
                return fiberImage.AddWatermark().ToDrawable();
            }
        }

        /// <summary>
        /// Uses sections 0, 1 and 2 as left, middle and right. Each section's DeltaX and DeltaY are
        /// added to the position of the section before it, so offsets accumulate from left to
        /// right.
        /// </summary>
        public ICmaxDrawable CreateConnectorImage(MeasureConnector measure)
        {
            var leftSection = measure.GetSectionByIndex(0);
            var rightSection = measure.GetSectionByIndex(2);

            var leftImage = leftSection.Image.ToDrawingImage();
            var middleImage = measure.GetSectionByIndex(1).Image.ToDrawingImage();
            var rightImage = rightSection.Image.ToDrawingImage();

            // Sums of the negative and of the positive vertical offsets over every section; the
            // canvas height is the middle image height minus both magnitudes.
            int negativeDeltaSum = 0;
            int positiveDeltaSum = 0;
            foreach (var section in measure.Sections)
            {
                if (section.DeltaY < 0)
                {
                    negativeDeltaSum += section.DeltaY;
                }
                else if (section.DeltaY > 0)
                {
                    positiveDeltaSum += section.DeltaY;
                }
            }

            // Example: with section DeltaY values -10, 0 and 4 (left -10, right 4), the sums are
            // -10 and 4 and deltaY = -min(-10, -6) - 4 - 10 = -4. The height becomes H - 14, and
            // the left, middle and right images go to y = -4, -14 and -10.
            var deltaY = -Math.Min(Math.Min(0, leftSection.DeltaY), leftSection.DeltaY + rightSection.DeltaY) - positiveDeltaSum + negativeDeltaSum;
            var width = leftSection.DeltaX + rightSection.DeltaX + rightImage.Width;
            var height = middleImage.Height - (negativeDeltaSum * -1 + positiveDeltaSum);

            var size = new System.Drawing.Size(width, height);
            var leftPosition = new System.Drawing.Point(0, deltaY);
            var middlePosition = new System.Drawing.Point(leftSection.DeltaX, deltaY + leftSection.DeltaY);
            var rightPosition = new System.Drawing.Point(leftSection.DeltaX + rightSection.DeltaX, deltaY + leftSection.DeltaY + rightSection.DeltaY);

            return CreateScaledConnectorImage(size, leftImage, middleImage, rightImage, leftPosition, middlePosition, rightPosition).ToDrawable();
        }

        /// <summary>
        /// Scales the canvas, the three positions and the three images by one factor so the layout
        /// keeps its proportions; the scaled copies are disposed once drawn.
        /// </summary>
        private static DrawingImage CreateScaledConnectorImage(System.Drawing.Size size, DrawingImage leftImage, DrawingImage middleImage, DrawingImage rightImage, System.Drawing.Point leftPosition, System.Drawing.Point middlePosition, System.Drawing.Point rightPosition)
        {
            var scale = ConnectorImageScale;

            var scaledSize = ScaleSize(size, scale);
            var scaledLeftPosition = ScalePosition(leftPosition, scale);
            var scaledMiddlePosition = ScalePosition(middlePosition, scale);
            var scaledRightPosition = ScalePosition(rightPosition, scale);

            using (DrawingImage scaledLeftImage = leftImage.Scale(ScaleSize(leftImage.Size, scale)))
            {
                using (DrawingImage scaledMiddleImage = middleImage.Scale(ScaleSize(middleImage.Size, scale)))
                {
                    using (DrawingImage scaledRightImage = rightImage.Scale(ScaleSize(rightImage.Size, scale)))
                    {
                        return CreateConnectorImage(scaledSize, scaledLeftImage, scaledMiddleImage, scaledRightImage, scaledLeftPosition, scaledMiddlePosition, scaledRightPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Rounds half up: 2560 x 0.33 = 844.8 becomes 845, and 276 x 0.33 = 91.08 becomes 91.
        /// </summary>
        private static System.Drawing.Size ScaleSize(System.Drawing.Size size, double scale)
        {
            var scaledHeight = Convert.ToInt32(System.Math.Floor((size.Height * scale) + 0.5));
            var scaledWidth = Convert.ToInt32(System.Math.Floor((size.Width * scale) + 0.5));
            return new System.Drawing.Size(scaledWidth, scaledHeight);
        }

        private static System.Drawing.Point ScalePosition(System.Drawing.Point point, double scale)
        {
            var scaledX = Convert.ToInt32(System.Math.Floor((point.X * scale) + 0.5));
            var scaledY = Convert.ToInt32(System.Math.Floor((point.Y * scale) + 0.5));
            return new System.Drawing.Point(scaledX, scaledY);
        }

        private static int RoundAwayFromZero(double value)
        {
            if (value >= 0)
            {
                return Convert.ToInt32(System.Math.Floor(value + 0.5));
            }

            return -Convert.ToInt32(System.Math.Floor(System.Math.Abs(value) + 0.5));
        }

        /// <summary>
        /// Draws left, then middle, then right, so a later section covers an earlier one where they
        /// overlap. The lock keeps other threads from drawing on the same context object while the
        /// three images are laid down, and the context's Working image is returned.
        /// </summary>
        private static DrawingImage CreateConnectorImage(System.Drawing.Size size, DrawingImage leftImage, DrawingImage middleImage, DrawingImage rightImage, System.Drawing.Point leftPosition, System.Drawing.Point middlePosition, System.Drawing.Point rightPosition)
        {
            var drawingContext = DrawingContextFactory.Get(size);
            lock (drawingContext)
            {
                drawingContext.DrawImage(leftImage, leftPosition, false);
                drawingContext.DrawImage(middleImage, middlePosition, false);
                drawingContext.DrawImage(rightImage, rightPosition, false);

                return drawingContext.Working;
            }
        }

        public ICmaxDrawable CreateCMaxDrawable(object drawingImage) => ((DrawingImage)drawingImage).ToDrawable();

    }
}
