// Stand-in for Mono.Android (Android.Graphics, Android.Graphics.Drawables), written from the program's callers.
// Bitmaps hold real pixels in SkiaSharp bitmaps (decode, encode, scale, get/set ARGB pixels); a Canvas over a Bitmap really draws,
// a Canvas without one (a view's screen) draws nothing.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public struct Color
    {
        public Color(int argb)
        {
            A = (byte)(argb >> 24);
            R = (byte)(argb >> 16);
            G = (byte)(argb >> 8);
            B = (byte)argb;
        }

        public Color(int r, int g, int b, int a = 255)
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static implicit operator int(Color color) => color.ToArgb();

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        public static int GetAlphaComponent(int color) => (color >> 24) & 0xff;
        public static int GetRedComponent(int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent(int color) => color & 0xff;

        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string text)
        {
            var hex = text.TrimStart('#');
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            // Only hex is parsed here, with or without the '#'. Android's parseColor also accepts
            // colour names such as "red", which make uint.Parse throw a FormatException in this
            // stub.
            return new Color(unchecked((int)(hex.Length <= 6 ? value | 0xff000000 : value)));
        }

        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Gray => new Color(0x88, 0x88, 0x88);
        public static Color DarkGray => new Color(0x44, 0x44, 0x44);
        public static Color LightGray => new Color(0xcc, 0xcc, 0xcc);
        public static Color Red => new Color(255, 0, 0);
        public static Color Green => new Color(0, 255, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color Yellow => new Color(255, 255, 0);

        internal SKColor ToSk() => new SKColor(R, G, B, A);

        public override string ToString() => "#" + ToArgb().ToString("x8");
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        internal SKRect ToSk() => new SKRect(Left, Top, Right, Bottom);
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(bool bold)
        {
            IsBold = bold;
        }

        public static Typeface Default { get; } = new Typeface(false);

        public static Typeface DefaultBold { get; } = new Typeface(true);

        public bool IsBold { get; }
    }

    public class Paint : Java.Lang.Object
    {
        private Style _style = Style.Fill;

        public enum Style
        {
            Fill,
            Stroke,
            FillAndStroke
        }

        public Paint()
        {
        }

        public Color Color { get; set; } = Color.Black;

        public bool AntiAlias { get; set; }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; } = 12f;

        public Typeface Typeface { get; set; }

        public void SetStyle(Style style) => _style = style;

        public Style GetStyle() => _style;

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        /// <summary>The bounds of text[start..end) drawn at the origin, measured by Skia.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            using (var paint = ToSk())
            {
                var rect = new SKRect();
                paint.MeasureText(text.Substring(start, end - start), ref rect);
                bounds.Set((int)Math.Floor(rect.Left), (int)Math.Floor(rect.Top), (int)Math.Ceiling(rect.Right), (int)Math.Ceiling(rect.Bottom));
            }
        }

        public float MeasureText(string text)
        {
            using (var paint = ToSk())
            {
                return paint.MeasureText(text);
            }
        }

        internal SKPaint ToSk()
        {
            return new SKPaint
            {
                Color = Color.ToSk(),
                IsAntialias = AntiAlias,
                StrokeWidth = StrokeWidth,
                TextSize = TextSize,
                FakeBoldText = Typeface?.IsBold == true,
                Style = _style == Style.Fill ? SKPaintStyle.Fill : _style == Style.Stroke ? SKPaintStyle.Stroke : SKPaintStyle.StrokeAndFill
            };
        }
    }

    public class Path : Java.Lang.Object
    {
        internal SKPath SkPath { get; } = new SKPath();

        public void MoveTo(float x, float y) => SkPath.MoveTo(x, y);

        public void LineTo(float x, float y) => SkPath.LineTo(x, y);

        public void Close() => SkPath.Close();

        public void Reset() => SkPath.Reset();

        protected override void Dispose(bool disposing) => SkPath.Dispose();
    }

    /// <summary>Draws on a Bitmap through Skia; a canvas without a bitmap draws nothing.</summary>
    public class Canvas : Java.Lang.Object
    {
        private readonly SKCanvas _canvas;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            _canvas = new SKCanvas(bitmap.SkBitmap);
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }

        public int Height { get; }

        private void Draw(Paint paint, Action<SKPaint> draw)
        {
            if (_canvas == null)
            {
                return;
            }

            using (var skPaint = (paint ?? new Paint()).ToSk())
            {
                draw(skPaint);
            }
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint) => Draw(paint, p => _canvas.DrawRect(new SKRect(left, top, right, bottom), p));

        public void DrawRect(Rect rect, Paint paint) => DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, paint);

        public void DrawRect(RectF rect, Paint paint) => DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, paint);

        public void DrawCircle(float cx, float cy, float radius, Paint paint) => Draw(paint, p => _canvas.DrawCircle(cx, cy, radius, p));

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Draw(paint, p => _canvas.DrawLine(startX, startY, stopX, stopY, p));

        public void DrawPath(Path path, Paint paint) => Draw(paint, p => _canvas.DrawPath(path.SkPath, p));

        public void DrawPaint(Paint paint) => Draw(paint, p => _canvas.DrawPaint(p));

        public void DrawText(string text, float x, float y, Paint paint) => Draw(paint, p => _canvas.DrawText(text, x, y, p));

        public void DrawColor(Color color) => _canvas?.DrawColor(color.ToSk(), SKBlendMode.SrcOver);

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => Draw(paint, p => _canvas.DrawBitmap(bitmap.SkBitmap, left, top, p));

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            Draw(paint, p =>
            {
                p.FilterQuality = SKFilterQuality.Medium;
                _canvas.DrawBitmap(bitmap.SkBitmap, src?.ToSk() ?? new SKRect(0, 0, bitmap.Width, bitmap.Height), dst.ToSk(), p);
            });
        }

        public int Save() => _canvas?.Save() ?? 1;

        public void Restore() => _canvas?.Restore();

        public void Scale(float sx, float sy) => _canvas?.Scale(sx, sy);

        public void Translate(float dx, float dy) => _canvas?.Translate(dx, dy);

        protected override void Dispose(bool disposing) => _canvas?.Dispose();
    }

    /// <summary>A bitmap of real pixels (Skia, 32-bit); pixels in and out are ARGB ints as on Android.</summary>
    public class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        public enum Config
        {
            Alpha8,
            Rgb565,
            Argb4444,
            Argb8888
        }

        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp
        }

        private SKBitmap _bitmap;

        private Bitmap(SKBitmap bitmap)
        {
            _bitmap = bitmap;
        }

        /// <summary>
        /// Every member that reads pixels or size throws once Recycle has run. Android's getWidth
        /// and getHeight on a recycled bitmap still return the size.
        /// </summary>
        internal SKBitmap SkBitmap => _bitmap ?? throw new InvalidOperationException("Bitmap was recycled");

        public int Width => SkBitmap.Width;

        public int Height => SkBitmap.Height;

        public int RowBytes => SkBitmap.RowBytes;

        public int ByteCount => SkBitmap.ByteCount;

        public bool IsRecycled => _bitmap == null;

        /// <summary>
        /// This is always true here. On Android, bitmaps from BitmapFactory without inMutable, and
        /// copies made with isMutable false, are immutable and reject SetPixel.
        /// </summary>
        public bool IsMutable => true;

        public bool HasAlpha => SkBitmap.AlphaType != SKAlphaType.Opaque;

        /// <summary>
        /// This is always ARGB_8888. The config passed to CreateBitmap or Copy is ignored, where
        /// Android would build, for example, an RGB_565 bitmap.
        /// </summary>
        public Config GetConfig() => Config.Argb8888;

        private static SKImageInfo Info(int width, int height) => new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);

        internal static Bitmap FromSk(SKBitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            if (bitmap.ColorType == SKColorType.Bgra8888 && bitmap.AlphaType == SKAlphaType.Premul)
            {
                return new Bitmap(bitmap);
            }

            var copy = new SKBitmap(Info(bitmap.Width, bitmap.Height));
            using (var canvas = new SKCanvas(copy))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(bitmap, 0, 0);
            }

            bitmap.Dispose();
            return new Bitmap(copy);
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            var bitmap = new SKBitmap(Info(width, height));
            bitmap.Erase(SKColors.Transparent);
            return new Bitmap(bitmap);
        }

        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
        {
            var bitmap = CreateBitmap(width, height, config);
            bitmap.SetPixels(colors, 0, width, 0, 0, width, height);
            return bitmap;
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            var pixels = new int[width * height];
            source.GetPixels(pixels, 0, width, x, y, width, height);
            return CreateBitmap(pixels, width, height, Config.Argb8888);
        }

        public static Bitmap CreateBitmap(Bitmap source)
        {
            return CreateBitmap(source, 0, 0, source.Width, source.Height);
        }

        public static Bitmap CreateScaledBitmap(Bitmap source, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(source.SkBitmap.Resize(Info(dstWidth, dstHeight), filter ? SKFilterQuality.Medium : SKFilterQuality.None));
        }

        public Bitmap Copy(Config config, bool isMutable)
        {
            // Both arguments are ignored, so the copy keeps the 32-bit layout and stays writable.
            return new Bitmap(SkBitmap.Copy());
        }

        public int GetPixel(int x, int y)
        {
            var pixel = new int[1];
            GetPixels(pixel, 0, 1, x, y, 1, 1);
            return pixel[0];
        }

        public void SetPixel(int x, int y, int color)
        {
            SetPixels(new[] { color }, 0, 1, x, y, 1, 1);
        }

        /// <summary>Copies the ARGB pixels of the rectangle (x, y, width, height) into pixels, a row every stride values from offset.</summary>
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            var bitmap = SkBitmap;
            CheckArea(x, y, width, height);
            var row = new int[width];
            var start = bitmap.GetPixels();
            for (var line = 0; line < height; line++)
            {
                Marshal.Copy(start + (y + line) * bitmap.RowBytes + x * 4, row, 0, width);
                for (var i = 0; i < width; i++)
                {
                    pixels[offset + line * stride + i] = Unpremultiply(row[i]);
                }
            }
        }

        /// <summary>Writes the ARGB pixels into the rectangle (x, y, width, height), a row every stride values from offset.</summary>
        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            var bitmap = SkBitmap;
            CheckArea(x, y, width, height);
            var row = new int[width];
            var start = bitmap.GetPixels();
            for (var line = 0; line < height; line++)
            {
                for (var i = 0; i < width; i++)
                {
                    row[i] = Premultiply(pixels[offset + line * stride + i]);
                }

                Marshal.Copy(row, 0, start + (y + line) * bitmap.RowBytes + x * 4, width);
            }

            bitmap.NotifyPixelsChanged();
        }

        private void CheckArea(int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > Width || y + height > Height)
            {
                throw new ArgumentException("Area outside the bitmap");
            }
        }

        private static int Premultiply(int argb)
        {
            var a = (argb >> 24) & 0xff;
            if (a == 0xff)
            {
                return argb;
            }

            int Channel(int shift) => (((argb >> shift) & 0xff) * a + 127) / 255 << shift;
            return (a << 24) | Channel(16) | Channel(8) | Channel(0);
        }

        private static int Unpremultiply(int argb)
        {
            var a = (argb >> 24) & 0xff;
            if (a == 0xff || a == 0)
            {
                return a == 0 ? 0 : argb;
            }

            int Channel(int shift) => Math.Min(255, (((argb >> shift) & 0xff) * 255 + a / 2) / a) << shift;
            return (a << 24) | Channel(16) | Channel(8) | Channel(0);
        }

        /// <summary>Encodes the pixels to the stream (quality 0..100 for JPEG).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var skFormat = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Webp;
            using (var image = SKImage.FromBitmap(SkBitmap))
            using (var data = image.Encode(skFormat, quality))
            {
                if (data == null)
                {
                    return false;
                }

                data.SaveTo(stream);
                return true;
            }
        }

        public void Recycle()
        {
            _bitmap?.Dispose();
            _bitmap = null;
        }

        protected override void Dispose(bool disposing)
        {
            Recycle();
        }
    }

    /// <summary>Decodes PNG, JPEG, BMP, GIF, WEBP with Skia; null when the bytes are no image, as on Android.</summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; } = 1;
            public bool InMutable { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string OutMimeType { get; set; }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            return DecodeByteArray(data, offset, length, null);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options options)
        {
            return DecodeStream(new MemoryStream(data, offset, length), null, options);
        }

        public static Bitmap DecodeFile(string pathName)
        {
            return DecodeFile(pathName, null);
        }

        public static Bitmap DecodeFile(string pathName, Options options)
        {
            if (!File.Exists(pathName))
            {
                return null;
            }

            using (var stream = File.OpenRead(pathName))
            {
                return DecodeStream(stream, null, options);
            }
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            return DecodeStream(stream, null, null);
        }

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options options)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            bytes.Position = 0;
            using (var codec = SKCodec.Create(bytes))
            {
                if (codec == null)
                {
                    return null;
                }

                // Any sample size divides the dimensions directly, so 3 turns 300 pixels into 100.
                // Android rounds the sample size down to a power of two, so 3 would act as 2 and
                // give 150.
                var sample = Math.Max(1, options?.InSampleSize ?? 1);
                var info = new SKImageInfo(Math.Max(1, codec.Info.Width / sample), Math.Max(1, codec.Info.Height / sample), SKColorType.Bgra8888, SKAlphaType.Premul);
                if (options != null)
                {
                    // These get the sampled size even when only the bounds are decoded, while
                    // Android reports the unscaled input size in that case. InPreferredConfig and
                    // InMutable are never read.
                    options.OutWidth = info.Width;
                    options.OutHeight = info.Height;
                    options.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
                    if (options.InJustDecodeBounds)
                    {
                        return null;
                    }
                }

                var full = SKBitmap.Decode(codec, new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
                if (full == null || sample == 1)
                {
                    return Bitmap.FromSk(full);
                }

                var scaled = full.Resize(info, SKFilterQuality.Medium);
                full.Dispose();
                return Bitmap.FromSk(scaled);
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>What the drawable shows when it has no pixels (an app icon, a resource name).</summary>
        public string Name { get; set; }

        public Rect Bounds { get; private set; } = new Rect();

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds = new Rect(left, top, right, bottom);
        }

        public virtual void Draw(Canvas canvas)
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override void Draw(Canvas canvas)
        {
            canvas.DrawRect(Bounds, new Paint { Color = Color });
        }
    }

    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources argument is ignored, so the intrinsic size is the bitmap's pixel size.
        /// Android's BitmapDrawable scales it to the density of the resources.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources resources, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Android.Content.Res.Resources resources, Stream stream) : this(resources, BitmapFactory.DecodeStream(stream))
        {
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
            {
                canvas.DrawBitmap(Bitmap, null, Bounds, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            Bitmap?.Dispose();
        }
    }
}
