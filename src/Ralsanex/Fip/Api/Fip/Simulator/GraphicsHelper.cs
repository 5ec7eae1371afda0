/*
 * Renders simulated fiber-inspection camera frames into caller-owned 8-bit grayscale byte arrays
 * and models a multi-fiber connector layout. GraphicsHelper picks a multimode or single-mode
 * renderer and draws noise, shapes, corner marks and digits through the nested ImageBuffer and
 * SevenSegmentsDisplay. It then reorders the whole buffer with one final Transform. MpoConnector
 * parses an arrangement string into per-column detection states, places fibers at fixed capture
 * coordinates and attaches pass/fail results cycled from result strings. A no-op network connector
 * and a command socket that forwards traffic to a simulated adapter finish the simulation pieces.
 */
namespace Ralsanex.Fip.Api.Fip.Simulator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;

    using Device = Ralsanex.Fip.Device;
    using Models = Ralsanex.Fip.Models;

    internal static class GraphicsHelper
    {
        public const int DefaultBrightness = 128;
        /// <summary>
        /// Clear adds a random offset from -5 to +4 to each pixel, because Random.Next excludes its
        /// upper bound.
        /// </summary>
        private const int NoiseValue = 5;

        /// <summary>
        /// Scale divisor for the corner marks. The integer division gives scale = Max(1, 552 /
        /// imgWidth), so a 276-pixel image gets scale 2 (margin 5, length 50), and any width above
        /// 276 gets scale 1 (margin 10, length 100).
        /// </summary>
        private const int TypicalLiveVideoWidth = 552;

        /// <summary>
        /// Cached per fiber type and shared across calls. Each is rebuilt only when the caller
        /// passes a different byte array, so its transform scratch buffer is reused between frames.
        /// </summary>
        private static ImageBuffer _sfImageBuffer;
        private static ImageBuffer _mfImageBuffer;

        /// <summary>
        /// Multimode fibers get the connector grid view. Every other fiber type falls through to
        /// the single-fiber view.
        /// </summary>
        internal static void RefreshLiveVideo(int imgWidth, byte[] buffer, SimulatedFip fip)
        {
            var ft = fip.FiberType;
            if (ft == Models.FiberType.MultiMode)
            {
                RefreshMfLiveVideo(imgWidth, buffer, fip);
            }
            else
            {
                RefreshSfLiveVideo(imgWidth, buffer, fip);
            }
        }

        /// <summary>
        /// Draws a grid of Rows by Cols squares centered in the frame, one per connector column,
        /// and numbers every square whose detection state is not null. Results.MpoConnector must
        /// already be built, and buffer.Length should be a multiple of imgWidth.
        /// </summary>
        internal static void RefreshMfLiveVideo(int imgWidth, byte[] buffer, SimulatedFip fip)
        {
            var results = fip.Results.MpoConnector;
            int cols = results.Cols;
            int rows = results.Rows;
            bool?[] detection = results.Detection;

            int halfImageWidth = imgWidth / 2;
            int bufferSize = buffer.Length;
            int imageHeight = bufferSize / imgWidth;
            int halfImageHeight = imageHeight / 2;

            // The grid spans 96% of the width. For example, imgWidth 552 and 12 columns give
            // (int)(529.92 / 12) = 44, and left = 276 - 44 * 12 / 2 = 12.
            int rectangleSize = (int)(imgWidth * 0.96 / cols);
            int halfRectangleSize = rectangleSize / 2;
            int left = halfImageWidth - rectangleSize * cols / 2;

            // Reference comparison: a new array, or a first call, creates a buffer with aspect
            // ratio 1.33. That ratio shortens the horizontal arms drawn by DrawAngles.
            if (_mfImageBuffer == null || _mfImageBuffer.Buffer != buffer)
            {
                _mfImageBuffer = new ImageBuffer(imgWidth, buffer, 1.33);
            }
            ImageBuffer imgBuffer = _mfImageBuffer;
            // The background sits 55 above the device brightness. The byte cast in Clear wraps any
            // sum outside 0–255.
            imgBuffer.Clear(fip.Brightness + 55, NoiseValue);

            int typicalLiveVideoWidth = TypicalLiveVideoWidth;
            int scale = Math.Max(1, typicalLiveVideoWidth / imgWidth);
            imgBuffer.DrawAngles(10 / scale, 100 / scale);

            // Digit sizes are derived from the square and bumped to odd. With rectangleSize 44:
            // width 11 - 5 = 6 becomes 7, and height 22 - 5 = 17 stays 17. WriteDigit then paints
            // 8 by 19 pixels.
            int digitWidth = rectangleSize / 4 - rectangleSize / 8;
            if (digitWidth % 2 == 0) digitWidth++;
            int digitHeight = rectangleSize / 2 - rectangleSize / 8;
            if (digitHeight % 2 == 0) digitHeight++;
            int halfDigitHeight = digitHeight / 2;
            int fiberIdx = 0;

            SevenSegmentsDisplay display = new SevenSegmentsDisplay(imgBuffer, digitWidth, digitHeight);

            // The detection array is indexed only by column, so every row repeats the same
            // pattern. fiberIdx keeps counting across rows, which makes fiber numbers run
            // continuously through the grid.
            for (int y = 0; y < rows; y++)
            {
                int top = halfImageHeight - rows * rectangleSize / 2 + rectangleSize * y;
                int bottom = top + halfRectangleSize - halfDigitHeight;
                for (int x = 0; x < cols; x++)
                {
                    int sectionLeft = left + x * rectangleSize;
                    int digit1Left = sectionLeft + halfRectangleSize - digitWidth - 2;
                    int digit2Left = sectionLeft + halfRectangleSize + 2;
                    bool? fiberPresent = detection[x];

                    // Present and unknown-state fibers get a 1-pixel outline at level 50. An
                    // absent fiber (false) gets thickness 0, which DrawBox treats as filled, so
                    // its square is filled with 0.
                    byte brightness = 255;
                    int thickness = 1;
                    byte rectBrightness = 50;
                    if (fiberPresent == false)
                    {
                        thickness = 0;
                        rectBrightness = 0;
                    }
                    imgBuffer.DrawBox(sectionLeft + 2, top + 2, rectangleSize - 2, rectangleSize - 2, rectBrightness, thickness);
                    // Null columns stay unnumbered and do not advance the count. The number is
                    // split into tens and units; WriteDigit reduces each part modulo 10, so 123
                    // would show as 2 and 3.
                    if (fiberPresent.HasValue)
                    {
                        fiberIdx++;
                        display.WriteDigit(digit1Left, bottom, fiberIdx / 10, brightness);
                        display.WriteDigit(digit2Left, bottom, fiberIdx % 10, brightness);
                    }
                }
            }

            // All drawing above uses the untransformed row-major layout. This call reorders the
            // entire buffer as its last step.
            imgBuffer.Transform(ImageBuffer.Rotation.Right, ImageBuffer.Mirror.Vertical);
        }

        /// <summary>
        /// Draws one bright filled fiber disk in the center on a noisy background, adds corner
        /// marks, and optionally adds a strip of small disks, before the same final Transform.
        /// </summary>
        internal static void RefreshSfLiveVideo(int imgWidth, byte[] buffer, SimulatedFip fip)
        {
            if (_sfImageBuffer == null || _sfImageBuffer.Buffer != buffer)
            {
                _sfImageBuffer = new ImageBuffer(imgWidth, buffer, 1.0);
            }
            ImageBuffer imgBuffer = _sfImageBuffer;

            int halfImageWidth = imgWidth / 2;
            int bufferSize = buffer.Length;
            int imageHeight = bufferSize / imgWidth;
            int halfImageHeight = imageHeight / 2;
            // The disk radius scales with cladding size. A cladding of 125 gives 0.075, X400
            // doubles it, XUnknown triples it, and other magnifications keep it. At imgWidth 552
            // the base radius is (int)(0.075 * 552) = 41.
            double ratio = 0.075 * fip.CladdingSize / 125;
            switch (fip.Magnification)
            {
                case Device.Magnification.X400:
                    ratio *= 2;
                    break;

                case Device.Magnification.XUnknown:
                    ratio *= 3;
                    break;
            }

            int radius = (int)(ratio * imgWidth);
            // Held as an int; the byte casts below wrap values above 255.
            int fiberBrightness = fip.Brightness + 155;
            imgBuffer.Clear(DefaultBrightness, NoiseValue);
            imgBuffer.DrawCircle(halfImageWidth, halfImageHeight, radius, (byte)fiberBrightness, 0);

            int typicalLiveVideoWidth = TypicalLiveVideoWidth;
            int scale = Math.Max(1, typicalLiveVideoWidth / imgWidth);
            imgBuffer.DrawAngles(10 / scale, 100 / scale);

            // The overlay fills the left half of the bottom sixth of the frame at level 100. It
            // draws a row of small disks centered at a quarter of the width and outlines the
            // middle disk with a white box.
            if (fip.MfOverlay)
            {
                byte rectBrightness = (byte)(fiberBrightness - 25);
                int barHeight = imageHeight / 6;
                int bottom = imageHeight - barHeight;
                imgBuffer.DrawBox(0, bottom, halfImageWidth, barHeight, 100, -1);
                radius = barHeight / 5;
                int x0 = halfImageWidth / 2;
                int x = 0;
                int y0 = bottom + barHeight / 2;
                imgBuffer.DrawCircle(x0, y0, radius, rectBrightness, -1);
                imgBuffer.DrawBox(x0 - radius - 2, y0 - radius - 2, radius * 2 + 5, radius * 2 + 5, 255, 1);
                // Disks are added in mirrored pairs, spaced 3 radii apart, until the offset
                // reaches x0 / 2. For example, barHeight 60 gives radius 12. With x0 = 138 the
                // offsets are 36 and 72, giving five disks in total.
                while (x < x0 / 2)
                {
                    x += radius * 3;
                    imgBuffer.DrawCircle(x0 + x, y0, radius, rectBrightness, -1);
                    imgBuffer.DrawCircle(x0 - x, y0, radius, rectBrightness, -1);
                }
            }

            imgBuffer.Transform(ImageBuffer.Rotation.Right, ImageBuffer.Mirror.Vertical);
        }

        /// <summary>
        /// Only fills the buffer with the noisy default background. Each call wraps the array in a
        /// new ImageBuffer.
        /// </summary>
        internal static void DrawSourceInFullSensor(byte[] buffer, int imageWidth)
        {
            ImageBuffer imgBuffer = new ImageBuffer(imageWidth, buffer, 1.0);
            imgBuffer.Clear(DefaultBrightness, NoiseValue);
        }

        /// <summary>
        /// Draws each fiber as a 2-pixel ring of radius subImageSize / 5 at its own coordinates,
        /// then writes its two-digit number inside the ring. No final Transform is applied here.
        /// </summary>
        internal static void DrawFibersInFullSensor(FiberInfo[] fibers, byte[] buffer, int imageWidth, int subImageSize)
        {
            ImageBuffer imgBuffer = new ImageBuffer(imageWidth, buffer, 1.0);
            imgBuffer.Clear(DefaultBrightness, NoiseValue);
            SevenSegmentsDisplay display = new SevenSegmentsDisplay(imgBuffer, 5, 9);
            int radius = subImageSize / 5;
            // With 5 by 9 characters, WriteDigit paints 6 by 11 pixels. The digits start 9 rows
            // above the ring's bottom, and the units digit sits 9 columns right of the tens digit,
            // which leaves a 3-pixel gap.
            int deltaTop = radius - 9;
            int deltaLeft = radius - 10;
            int deltaRight = deltaLeft + 5 + 4;

            foreach (FiberInfo fib in fibers)
            {
                int top = fib.PositionY + deltaTop;
                int left = fib.PositionX + deltaLeft;
                int right = fib.PositionX + deltaRight;
                imgBuffer.DrawCircle(fib.PositionX, fib.PositionY, radius, 150, 2);
                display.WriteDigit(left, top, fib.FiberNumber / 10, 255);
                display.WriteDigit(right, top, fib.FiberNumber % 10, 255);
            }
        }

        /// <summary>
        /// Wraps a caller-owned row-major byte array, deriving Height as Length / Width with
        /// integer division. The drawing methods do no clipping, so callers must keep every shape
        /// inside the buffer.
        /// </summary>
        private class ImageBuffer
        {
            [Flags]
            public enum Mirror
            {
                None = 0,
                Horizontal = 0x01,
                Vertical = 0x02
            }

            public enum Rotation
            {
                None,
                Left,
                Right
            }

            /// <summary>
            /// Allocated on first Transform at BufferSize and kept for later calls on the same
            /// instance.
            /// </summary>
            private byte[] _transformBuffer;

            public ImageBuffer(int imgWidth, byte[] buffer, double aspectRatio)
            {
                Width = imgWidth;
                Buffer = buffer;
                AspectRatio = aspectRatio;
                BufferSize = buffer.Length;
                Height = BufferSize / imgWidth;
                HalfWidth = imgWidth / 2;
                HalfHeight = Height / 2;
            }

            public byte[] Buffer { get; private set; }
            public double AspectRatio { get; private set; }
            public int BufferSize { get; private set; }
            public int Width { get; private set; }
            public int Height { get; private set; }
            public int HalfWidth { get; private set; }
            public int HalfHeight { get; private set; }

            /// <summary>
            /// Writes every byte, so no earlier content survives. A new Random is created on each
            /// call.
            /// </summary>
            public void Clear(int baseValue, int noiseValue)
            {
                System.Random noise = new Random();

                for (int i = 0; i < BufferSize; i++)
                {
                    byte value = (byte)(baseValue + noise.Next(-noiseValue, noiseValue));
                    Buffer[i] = value;
                }
            }

            /// <summary>
            /// A thickness of zero or less fills the rectangle. Otherwise only pixels within
            /// thickness of an edge are set; for example, a 5-by-5 box with thickness 1 sets its 16
            /// border pixels.
            /// </summary>
            public void DrawBox(int xPos, int yPos, int xSize, int ySize, byte brightness, int thickness)
            {
                bool filled = thickness <= 0;
                int pos = yPos * Width + xPos;
                int xInvSize = xSize - thickness;
                int yInvSize = ySize - thickness;

                for (int y = 0; y < ySize; y++)
                {
                    for (int x = 0; x < xSize; x++)
                    {
                        if ((filled) || x < thickness || y < thickness || x >= xInvSize || y >= yInvSize)
                            Buffer[pos + x] = brightness;
                    }

                    pos += Width;
                }
            }

            /// <summary>
            /// The horizontal offset is multiplied by AspectRatio before the distance test, which
            /// narrows the shape horizontally. With ratio 1.33 and radius 10, columns reach only
            /// ±7, since 7 × 1.33 = 9.31 and 8 × 1.33 = 10.64. A thickness of zero or less fills
            /// the disk; otherwise the ring keeps distances above radius - thickness.
            /// </summary>
            public void DrawCircle(int xPos, int yPos, int radius, byte brightness, int thickness)
            {
                bool filled = thickness <= 0;

                for (int y = -radius; y <= radius; y++)
                {
                    int ypixel = (yPos + y) * Width;
                    for (int x = -radius; x <= radius; x++)
                    {
                        double wide = x * AspectRatio;
                        double d = Math.Sqrt(Math.Abs(wide * wide + y * y));
                        if (d <= radius)
                        {
                            if (filled || d > radius - thickness)
                                Buffer[ypixel + xPos + x] = brightness;
                        }
                    }
                }
            }

            /// <summary>
            /// Fills a disk with a radial ramp from brightness1 at the center to brightness2 at the
            /// edge. AspectRatio is ignored here.
            /// </summary>
            public void DrawSphere(int xPos, int yPos, int radius, byte brightness1, byte brightness2)
            {
                for (int y = -radius; y <= radius; y++)
                {
                    int ypixel = (yPos + y) * Width;
                    for (int x = -radius; x <= radius; x++)
                    {
                        double d = Math.Sqrt(Math.Abs(x * x + y * y));
                        if (d <= radius)
                        {
                            byte value = (byte)((brightness2 - brightness1) * d / radius + brightness1);
                            Buffer[ypixel + xPos + x] = value;
                        }
                    }
                }
            }

            /// <summary>
            /// Draws four L-shaped corner marks, inset by margin rows and columns. Each pixel's
            /// value rises as 128 + x along the arm, so length 100 reaches 227. Vertical arms grow
            /// down from the top corners and up from the bottom corners.
            /// </summary>
            public void DrawAngles(int margin, int length)
            {
                int topMargin = margin * Width;
                int bottomMargin = BufferSize - topMargin;
                int topLeft = topMargin + margin;
                int topRight = topMargin + Width - margin;
                int bottomLeft = bottomMargin + margin;
                int bottomRight = bottomMargin + Width - margin;
                // Horizontal arms are shortened by the aspect ratio, while vertical arms use the
                // full length. With 1.33 and length 100, the horizontal arms are 75 pixels.
                int verticalDistance = (int)(length / AspectRatio);

                for (int x = 0; x < length; x++)
                {
                    int xBottom = x * Width;
                    if (x < verticalDistance)
                    {
                        Buffer[topLeft + x] = (byte)(DefaultBrightness + x);
                        Buffer[topRight - x] = (byte)(DefaultBrightness + x);
                        Buffer[bottomLeft + x] = (byte)(DefaultBrightness + x);
                        Buffer[bottomRight - x] = (byte)(DefaultBrightness + x);
                    }
                    Buffer[topLeft + xBottom] = (byte)(DefaultBrightness + x);
                    Buffer[topRight + xBottom] = (byte)(DefaultBrightness + x);
                    Buffer[bottomLeft - xBottom] = (byte)(DefaultBrightness + x);
                    Buffer[bottomRight - xBottom] = (byte)(DefaultBrightness + x);
                }
            }

            /// <summary>
            /// Maps each source pixel (x, y) to a destination index, writes into the scratch
            /// buffer, then copies the result back over the same array.
            /// </summary>
            public void Transform(Rotation rotation, Mirror mirror)
            {
                bool horizontalMirror = (mirror & Mirror.Horizontal) == Mirror.Horizontal;
                bool verticalMirror = (mirror & Mirror.Vertical) == Mirror.Vertical;

                if (_transformBuffer == null) _transformBuffer = new byte[BufferSize];
                int width = Width;
                int height = Height;
                int newHeight = height;
                int newWidth = width;

                for (int i = 0; i < BufferSize; i++)
                {
                    int x = i % width;
                    int y = i / width;
                    int newx, newy;
                    switch (rotation)
                    {
                        case Rotation.Left:
                            newy = height - 1 - y;
                            newx = x;
                            break;

                        case Rotation.Right:
                            newx = width - 1 - x;
                            newy = y;
                            break;

                        default:
                            newx = y;
                            newy = x;
                            break;
                    }
                    if (horizontalMirror)
                        newy = newHeight - 1 - newy;
                    if (verticalMirror)
                        newx = newWidth - 1 - newx;

                    // The destination is read as rows of newHeight bytes. For Right with Vertical
                    // mirror, as called above, newx becomes width-1-(width-1-x) = x and newy = y,
                    // so the index is x * height + y. Row x of the result therefore holds source
                    // column x.
                    int newIndex = newx * newHeight + newy;
                    _transformBuffer[newIndex] = Buffer[i];
                }

                // Copying back rather than swapping arrays keeps Buffer the same array that the
                // caller and the cached comparison hold.
                Array.Copy(_transformBuffer, Buffer, BufferSize);
            }
        }

        /// <summary>
        /// Only 5x5 resolution supported
        /// </summary>
        private class SevenSegmentsDisplay
        {
            /// <summary>
            /// Five rows of ten bytes: the byte for digit d in pattern row r is at d + r * 10.
            /// WriteDigit tests bit 16 &gt;&gt; i for pattern column i, so bit 4 is the leftmost
            /// column.
            /// </summary>
            private static byte[] digitsPattern = new byte[]
            {
                0x1F, 0x1C, 0x1F, 0x1F, 0x11, 0x1F, 0x1F, 0x1F, 0x1F, 0x1F, // 0123456789
                0x11, 0x04, 0x01, 0x01, 0x11, 0x10, 0x10, 0x01, 0x11, 0x11,
                0x11, 0x04, 0x1F, 0x1F, 0x1F, 0x1F, 0x1F, 0x01, 0x1F, 0x1F,
                0x11, 0x04, 0x10, 0x01, 0x01, 0x01, 0x11, 0x01, 0x11, 0x01,
                0x1F, 0x1F, 0x1F, 0x1F, 0x01, 0x1F, 0x1F, 0x01, 0x1F, 0x1F
            };

            private const int patternHeight = 5;
            private const int patternWidth = 5;
            private readonly ImageBuffer _imgBuffer;
            private readonly byte[] _buffer;
            private readonly int _charWidth;
            private readonly int _charHeight;

            /// <summary>
            /// Single 5-row patterns, one byte per row, which writeSf passes to WritePattern.
            /// </summary>
            private static readonly byte[] s = new byte[]
            {
                0x1F, 0x10, 0x1F, 0x01, 0x1F
            };
            private static readonly byte[] f = new byte[]
            {
                 0x1F, 0x10, 0x1E, 0x10, 0x10
            };

            public SevenSegmentsDisplay(ImageBuffer imgBuffer, int charWidth, int charHeight)
            {
                _imgBuffer = imgBuffer;
                _buffer = imgBuffer.Buffer;
                _charWidth = charWidth;
                _charHeight = charHeight;
            }


            /// <summary>
            /// Stretches a 5-by-5 pattern to the requested size by repeating only pattern rows 1
            /// and 3 and columns 1 and 3. Rows and columns 0, 2 and 4 stay one pixel thick. The
            /// painted block is charWidth + 1 wide and charHeight + 2 tall; for 5 by 9 that is 6 by
            /// 11. Unset bits leave the background untouched.
            /// </summary>
            public void WriteDigit(int xPos, int yPos, int digit, byte brightness)
            {
                digit %= 10;
                int imgWidth = _imgBuffer.Width;
                int pos = digit;
                int line = 0;

                for (int pRow = 0; pRow < patternHeight; pRow++)
                {
                    for (bool skipLines = true; skipLines;)
                    {
                        switch (pRow)
                        {
                            case 1:
                                skipLines = line < _charHeight / 2;
                                break;
                            case 3:
                                skipLines = line < _charHeight;
                                break;
                            default:
                                skipLines = false;
                                break;
                        }
                        int lineStart = ((yPos + line) * imgWidth) + xPos;
                        byte pat = digitsPattern[pos + pRow * 10];

                        for (int i = 0, col = 0; i < patternWidth; i++)
                        {
                            // paintPixel is fixed once per pattern column, and col keeps advancing
                            // across columns. For charWidth 5, column 3 covers pixels 3 and 4 and
                            // column 4 lands on pixel 5.
                            for (bool skipCols = true, paintPixel = (16 >> i & pat) != 0; skipCols;)
                            {
                                switch (i)
                                {
                                    case 1:
                                        skipCols = col < _charWidth / 2 - 1;
                                        break;
                                    case 3:
                                        skipCols = col < _charWidth - 1;
                                        break;
                                    default:
                                        skipCols = false;
                                        break;
                                }

                                if (paintPixel)
                                    _buffer[lineStart + col] = brightness;
                                col++;
                            }
                        }
                        line++;
                    }
                }
            }

            /// <summary>
            /// Writes the s pattern at x1Pos and the f pattern at x0Pos on the same baseline.
            /// </summary>
            public void writeSf(int x1Pos, int x0Pos, int yPos, byte brightness)
            {
                WritePattern(x1Pos, yPos, s, brightness);
                WritePattern(x0Pos, yPos, f, brightness);
            }

            /// <summary>
            /// Uses the same stretching as WriteDigit, but reads one byte per row from the given
            /// 5-byte pattern instead of the digit table.
            /// </summary>
            public void WritePattern(int xPos, int yPos, byte[] pattern, byte brightness)
            {
                int imgWidth = _imgBuffer.Width;
                int line = 0;

                for (int pRow = 0; pRow < patternHeight; pRow++)
                {
                    for (bool skipLines = true; skipLines;)
                    {
                        switch (pRow)
                        {
                            case 1:
                                skipLines = line < _charHeight / 2;
                                break;
                            case 3:
                                skipLines = line < _charHeight;
                                break;
                            default:
                                skipLines = false;
                                break;
                        }
                        int lineStart = ((yPos + line) * imgWidth) + xPos;
                        byte pat = pattern[pRow];

                        for (int i = 0, col = 0; i < patternWidth; i++)
                        {
                            for (bool skipCols = true, paintPixel = (16 >> i & pat) != 0; skipCols;)
                            {
                                switch (i)
                                {
                                    case 1:
                                        skipCols = col < _charWidth / 2 - 1;
                                        break;
                                    case 3:
                                        skipCols = col < _charWidth - 1;
                                        break;
                                    default:
                                        skipCols = false;
                                        break;
                                }

                                if (paintPixel)
                                    _buffer[lineStart + col] = brightness;
                                col++;
                            }
                        }
                        line++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Built from SimulationResults, it turns an arrangement string into Rows, Cols, Line and
    /// Detection. It then lays out FiberInfo entries and fills in their inspection and continuity
    /// results.
    /// </summary>
    internal class MpoConnector
    {
        /// <summary>
        /// Six fixed x positions in the 2560-wide capture. Each fiber group takes a contiguous
        /// slice of these positions.
        /// </summary>
        private static readonly int[] _typicalXs = new int[] { 200, 600, 1000, 1400, 1800, 2200 };

        private const int captureHeight = 1920;
        private const int captureWidth = 2560;
        public int Rows { get; private set; } // number of fiber lines
        public int Cols { get; private set; } // number of columns (line sizes)
        public string Line { get; private set; }

        /// <summary>
        /// The order matters: BuildFibers reads Rows, Cols and Detection from the parse, and
        /// SetFibersResult walks the Fibers that BuildFibers creates.
        /// </summary>
        public MpoConnector(SimulationResults simulationResults)
        {
            ParseFiberArrangement(simulationResults.Arrangement);
            BuildFibers();
            SetFibersResult(simulationResults.InspectionResults, 
                simulationResults.ContinuityResults);
        }

        /// <summary>
        /// Only 8, 12 or 16 columns are accepted; anything else throws ArgumentException. For 12
        /// columns, the Right group takes the last 4 positions (1000–2200), the Middle group skips
        /// 1 and takes 4 (600–1800), and the Left group takes the first 4 (200–1400). 2 + 4 + 2, 4
        /// + 4 + 4 and 5 + 6 + 5 each consume exactly Cols detection entries.
        /// </summary>
        private void BuildFibers()
        {
            int numRows = Cols;
            int middleFiberCols, rightFiberCols, bottomFiberCols, maxFibersPerLine;
            switch (numRows)
            {
                case 8:
                    middleFiberCols = 4;
                    bottomFiberCols = rightFiberCols = 2;
                    break;
                case 12:
                    middleFiberCols = bottomFiberCols = rightFiberCols = 4;
                    break;
                case 16:
                    middleFiberCols = 6;
                    bottomFiberCols = rightFiberCols = 5;
                    break;
                default:
                    throw new ArgumentException("cols");
            }
            maxFibersPerLine = _typicalXs.Length;
            List<FiberInfo> listOfFibers = new List<FiberInfo>();
            int fiberLine = 0;
            int fiberNumber = 0;
            for (int fiberRow = 0; fiberRow < Rows; fiberRow++)
            {
                fiberLine++;
                int fiberCol = 0;
                // Rows are spread evenly over the 1920-pixel height. One row sits at 960; two rows
                // sit at 640 and 1280.
                int y = (int)((fiberRow + 1) / (Rows + 1.0) * captureHeight);
                // fiberCol restarts at 0 on each row, so the same detection entries are read for
                // every row. Null entries are skipped without consuming a fiber number, and
                // numbering continues across rows.
                foreach (int x in _typicalXs.Skip(maxFibersPerLine - rightFiberCols))
                {
                    if (Detection[fiberCol++].HasValue)
                        listOfFibers.Add(new FiberInfo { ImgPosition = Models.ImagePosition.Right, PositionX = x, PositionY = y, FiberLine = fiberLine, FiberNumber = ++fiberNumber });
                }
                foreach (int x in _typicalXs.Skip((maxFibersPerLine - middleFiberCols) / 2).Take(middleFiberCols))
                {
                    if (Detection[fiberCol++].HasValue)
                        listOfFibers.Add(new FiberInfo { ImgPosition = Models.ImagePosition.Middle, PositionX = x, PositionY = y, FiberLine = fiberRow + 1, FiberNumber = ++fiberNumber });
                }
                foreach (int x in _typicalXs.Take(bottomFiberCols))
                {
                    if (Detection[fiberCol++].HasValue)
                        listOfFibers.Add(new FiberInfo { ImgPosition = Models.ImagePosition.Left, PositionX = x, PositionY = y, FiberLine = fiberRow + 1, FiberNumber = ++fiberNumber });
                }
            }
            Fibers = listOfFibers.ToArray();
        }

        /// <summary>
        /// A linear search for an exact match on field and both coordinates. It returns -1 when no
        /// fiber matches.
        /// </summary>
        public int GetFiberIndex(Models.ImagePosition field, int xPosition, int yPosition)
        {
            for (int i = 0; i < Fibers.Length; i++)
            {
                FiberInfo fiber = Fibers[i];
                if (fiber.ImgPosition == field &&
                    fiber.PositionX == xPosition &&
                    fiber.PositionY == yPosition)
                {
                    return i;
                }
            }
            return -1; // fiber not found
        }

        /// <summary>
        /// An unmatched lookup indexes the array at -1, which throws IndexOutOfRangeException.
        /// </summary>
        public FiberInfo GetFiber(Models.ImagePosition field, int xPosition, int yPosition)
        {
            int index = GetFiberIndex(field, xPosition, yPosition);
            return Fibers[index];
        }

        // Results
        public FiberInfo[] Fibers { get; private set; }
        /// <summary>
        /// Fixed values that do not depend on the parsed arrangement.
        /// </summary>
        public short LeftMiddleDeltaX { get { return 100; } }
        public short LeftMiddleDeltaY { get { return 101; } }
        public short MiddleRightDeltaX { get { return 102; } }
        public short MiddleRightDeltaY { get { return 103; } }

        /// <summary>
        /// Arguments can be in the following format:
        ///  - "8[x1110001x]x16"
        ///  - "18[00xxx1110xxx00]"
        /// </summary>
        /// <param name="arrangement"></param>
        private void ParseFiberArrangement(string arrangement)
        {
            // Lowercasing lets an uppercase X count as an unknown marker. Without a bracketed
            // match, Rows stays 1 and the whole string is the line.
            arrangement = arrangement.ToLower();
            // Group 1 is an optional row count before the bracket, and group 2 is the bracket
            // content. Text after the closing bracket is not read.
            Match match = Regex.Match(arrangement, @"(\d*)\[([\d\+\-x]+)\]");
            int rows = 1;
            string fiberLine = arrangement;
            if (match.Success)
            {
                string fibers = match.Groups[1].Value;
                if (!string.IsNullOrEmpty(fibers))
                {
                    rows = int.Parse(fibers);
                }
                fiberLine = match.Groups[2].Value;
            }

            // A run of eight or more 0, 1 or x characters means the line is already literal.
            // Whitespace is collapsed to single spaces, and a space later becomes a null column.
            if (Regex.Matches(fiberLine, @"[01x]{8,}\s?").Count > 0)
            {
                fiberLine = Regex.Replace(fiberLine, @"\s+", " ");
            }
            else
            {
                StringBuilder buff = new StringBuilder();

                // Run-length form: "-n" gives n zeros, "xn" gives n x's, and "+n" or a bare "n"
                // gives n ones. For example, "-2+8x2" becomes "0011111111xx", which is 12 columns.
                foreach(Match m in Regex.Matches(fiberLine, @"([\+\-x]?\d+)"))
                {
                    string fiberCol = m.Value;
                    char value = fiberCol[0];
                    switch (value)
                    {
                        case '-': // minus means no fiber present
                            value = '0';
                            break;
                        case 'x':
                            value = 'x';
                            break;
                        default:
                            value = '1';
                            break;
                    }
                    // The leading sign or x is stripped for zeros and unknowns. For ones it stays,
                    // because int.Parse accepts "+8" and bare digits need no stripping.
                    if (value != '1')
                        fiberCol = fiberCol.Substring(1);

                    int index = int.Parse(fiberCol);
                    buff.Append(new string(value, index));
                }

                // Here we transform a string to a "0x1" or even "001xxxxx101" format
                fiberLine = buff.ToString();
            }

            Line = fiberLine;
            Rows = rows;

            int cols = 0;
            List<bool?> detection = new List<bool?>();

            // Each character becomes one column: '0' is false (absent), '1' is true (present), and
            // any other character is null (unknown).
            for (int i = 0; i < fiberLine.Length; i++)
            {
                cols++;
                switch (fiberLine[i])
                {
                    case '0':
                        detection.Add(false);
                        break;

                    case '1':
                        detection.Add(true);
                        break;

                    default:
                        detection.Add(null);
                        break;
                }
            }

            Cols = cols;
            Detection = detection.ToArray();
        }

        public bool?[] Detection { get; private set; }

        /// <summary>
        /// Parses results and stores them at the Results
        /// </summary>
        /// <param name="inspectionResults"></param>
        /// <param name="continuityResults"></param>
        private void SetFibersResult(string inspectionResults, string continuityResults)
        {
            // Empty strings default to a single code, so every fiber gets Error and Unknown.
            if (string.IsNullOrEmpty(inspectionResults)) inspectionResults = "E";
            if (string.IsNullOrEmpty(continuityResults)) continuityResults = "U";

            for (int i = 0; i < Fibers.Length; i++)
            {
                FiberInfo f = Fibers[i];
                // Codes are reused cyclically, so "PF" over four fibers gives Pass, Fail, Pass,
                // Fail. Only uppercase F and P are recognized.
                switch (inspectionResults[i % inspectionResults.Length])
                {
                    case 'F':
                        f.InspectionResult = FipInspectionResult.Fail;
                        break;

                    case 'P':
                        f.InspectionResult = FipInspectionResult.Pass;
                        break;

                    default:
                        f.InspectionResult = FipInspectionResult.Error;
                        break;
                }

                switch (continuityResults[i % continuityResults.Length])
                {
                    case 'F':
                        f.Continuity = Models.Continuity.Fail;
                        break;

                    case 'P':
                        f.Continuity = Models.Continuity.Pass;
                        break;

                    default:
                        f.Continuity = Models.Continuity.Unknown;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Mutable per-fiber record. SetFibersResult updates these instances in place inside the Fibers
    /// array.
    /// </summary>
    internal class FiberInfo
    {
        public int FiberNumber { get; set; }
        public int FiberLine { get; set; }
        public int PositionX { get; set; }
        public int PositionY { get; set; }
        public Models.ImagePosition ImgPosition { get; set; }
        public FipInspectionResult InspectionResult { get; set; }
        public Models.Continuity Continuity { get; set; }

        /// <summary>
        /// The output omits FiberNumber and FiberLine; for example it reads
        /// "Middle,x:600,y:960,Pass,Unknown".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},x:{1},y:{2},{3},{4}", ImgPosition, 
                PositionX, PositionY, InspectionResult, Continuity);
        }
    }

    /// <summary>
    /// Every member is a no-op, and both Connect and IsConnected return true for any descriptor.
    /// </summary>
    internal class NetworkConnectorMock : Models.Fip.INetworkConnector
    {
        public void CancelConnection(Models.Fip.FipDescriptor descriptor)
        {
        }

        public bool Connect(Models.Fip.FipDescriptor descriptor)
        {
            return true;
        }

        public void Disconnect(Models.Fip.FipDescriptor descriptor)
        {
        }

        public void Disconnect(Models.Fip.FipDescriptor descriptor, bool reconnectToPreviousNetwork)
        {
        }

        public bool IsConnected(Models.Fip.FipDescriptor descriptor)
        {
            return true;
        }

        public void SynchronizeWithUiThread()
        {
        }
    }

    internal class SimulatedCommandSocket : SimulatedSocketBase
    {
        public SimulatedCommandSocket(SimulatedFipWifiAdapter simulatedFip) :
            base(simulatedFip) 
        {
        }

        /// <summary>
        /// offset, size and flags are ignored. The return value is whatever count EmitResponse
        /// reports after filling the buffer.
        /// </summary>
        public override int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags)
        {
            return _simulatedFip.EmitResponse(buffer);
        }

        /// <summary>
        /// The whole buffer is passed to AcceptRequest regardless of offset, and size is returned
        /// as the sent count.
        /// </summary>
        public override int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
        {
            _simulatedFip.AcceptRequest(buffer);
            return size;
        }
    }
}
