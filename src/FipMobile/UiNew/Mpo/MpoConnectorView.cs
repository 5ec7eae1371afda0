/*
 * Draws an MPO connector as a rounded grey box holding a Rows × Cols grid of ovals, one per fiber,
 * coloured by analysis state and labelled with a 1-based index unless the fiber is Free.
 * View-model notifications drive UpdateVisibility and UpdateDrawingSizes, which show or hide the
 * view and derive HeightRequest from the layout width. OnPaintSurface then recomputes the oval
 * size from the surface pixel width, fits the label text, and paints the background before the
 * fiber rows. Most UI updates are posted to the main thread.
 */
using System;
using System.Linq;
using FipMobile.ViewExtension;
using FipMobile.UiNew.Pages;
using Ralsanex.Fip;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    internal class MpoConnectorView : SKCanvasView
    {
        /// <summary>
        /// Kept in a field so the posted main-thread callback applies the height from the latest
        /// computation.
        /// </summary>
        private double _computedHeightRequest;
        /// <summary>
        /// Last visibility handed to ChangeVisibility; a transition is posted only when the new
        /// value differs from it.
        /// </summary>
        private bool _appliedVisibility;

        protected const double MaxFiberRadius = double.MaxValue;
        protected const int DefaultFiberHorizontalMargin = 2;
        protected const int FiberRowsPadding = 3;
        protected const int FiberContainerVerticalPadding = 3;
        protected const int FiberContainerHorizontalPadding = 2;
        private const int BackgroundBoxRadius = 10;
        private const int BackgroundBoxBorderSize = 2;

        private float _textSize;
        private float _textHeight;

        protected SelectableMpoConnectorViewModel ViewModel { get; private set; }

        /// <summary>
        /// Each shader is a linear gradient from y 0 to 1 that repeats; the two stops of each
        /// status colour differ by 2 per channel, so fiber fills look nearly flat.
        /// </summary>
        private SKShader PassShader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, 1),
            new[] { new SKColor(0, 200, 0), new SKColor(0, 198, 0) },
            new[] { 0f, 1f }, SKShaderTileMode.Repeat);

        private SKShader FailShader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, 1),
            new[] { new SKColor(236, 32, 40), new SKColor(234, 32, 40) },
            new[] { 0f, 1f }, SKShaderTileMode.Repeat);

        private SKShader NotAnalysedShader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, 1),
            new[] { new SKColor(131, 131, 131), new SKColor(129, 129, 129) },
            new[] { 0f, 1f }, SKShaderTileMode.Repeat);


        private SKShader InAnalysisShader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, 1),
            new[] { new SKColor(50, 50, 50), new SKColor(48, 48, 48) },
            new[] { 0f, 1f }, SKShaderTileMode.Repeat);

        private SKShader BackgroundShader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, 1),
            new[] { new SKColor(140, 140, 140, 242), new SKColor(115, 115, 115, 242) },
            new[] { 0f, 1f }, SKShaderTileMode.Repeat);


        /// <summary>
        /// Gap on each side of an oval; ComputeFiberRadius resets it to the default, so in this
        /// class it stays 2.
        /// </summary>
        private double _fiberHorizontalMargin = DefaultFiberHorizontalMargin;

        /// <summary>
        /// FiberRadius starts at 0 and _appliedVisibility is seeded from IsVisible, so the first
        /// UpdateVisibility posts a change only if IsActive disagrees; subscribing last keeps
        /// notifications out until this state is set.
        /// </summary>
        protected MpoConnectorView(SelectableMpoConnectorViewModel viewModel)
        {
            ViewModel = viewModel;


            HorizontalOptions = LayoutOptions.FillAndExpand;
            FiberRadius = 0;
            _appliedVisibility = IsVisible;
            UpdateVisibility();
            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }


        /// <summary>
        /// UpdateCount re-evaluates visibility and asks for a repaint; IsActive only re-evaluates
        /// visibility, which re-derives sizes when active. Other properties are ignored.
        /// </summary>
        protected virtual void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.UpdateCount))
            {
                UpdateVisibility();

                Device.BeginInvokeOnMainThread(InvalidateSurface);
            }
            else if (e.PropertyName == nameof(ViewModel.IsActive))
            {
                UpdateVisibility();
            }
        }

        /// <summary>
        /// Visible exactly when IsActive is true; sizes are derived at once from Width and again
        /// after ChangeVisibility completes, so they match the width once shown.
        /// </summary>
        private void UpdateVisibility()
        {
            var visible = false;

            if (ViewModel.IsActive)
            {
                UpdateDrawingSizes();
                visible = true;
            }

            if (visible != _appliedVisibility)
            {
                _appliedVisibility = visible;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.ChangeVisibility(visible);

                    if (visible)
                    {
                        UpdateDrawingSizes();
                    }
                });
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateDrawingSizes(width);
        }

        private void UpdateDrawingSizes()
        {
            UpdateDrawingSizes(Width);
        }

        /// <summary>
        /// A negative width, a missing view model or zero rows or columns leave sizes unchanged.
        /// Example: width 200 and 12 columns give (200 − 48 − 4) / 12 ≈ 12.33; with 2 rows the
        /// height is 2 × 18.33 + 3 + 6 = 45.66.
        /// </summary>
        private void UpdateDrawingSizes(double width)
        {
            if (width < 0 || ViewModel == null)
                return;

            var colsCount = ViewModel.Cols;
            var rowsCount = ViewModel.Rows;

            if (rowsCount == 0 || colsCount == 0)
                return;

            FiberRadius = Math.Round(ComputeFiberRadius(width, colsCount), 2);

            _computedHeightRequest = rowsCount * FiberCellHeight + (rowsCount - 1) * FiberRowsPadding
                                     + 2 * FiberContainerVerticalPadding;

            _computedHeightRequest = double.IsNaN(_computedHeightRequest) || double.IsInfinity(_computedHeightRequest) ? 0 : _computedHeightRequest;

            Device.BeginInvokeOnMainThread(() =>
            {
                HeightRequest = _computedHeightRequest;
                InvalidateSurface();
            });
        }

        /// <summary>
        /// The result is used as both width and height of each oval's box: the width minus two
        /// margins per column and padding on both sides, divided by the column count; width 100
        /// with 6 columns gives (100 − 24 − 4) / 6 = 12.
        /// </summary>
        private double ComputeFiberRadius(double viewWidth, int colsCount)
        {
            var fiberRadius = (viewWidth - 2 * colsCount * DefaultFiberHorizontalMargin
                               - FiberContainerHorizontalPadding * 2) / colsCount;


            _fiberHorizontalMargin = DefaultFiberHorizontalMargin;

            return fiberRadius;
        }

        protected double FiberCellWidth => 2 * _fiberHorizontalMargin + FiberRadius;
        protected double FiberCellHeight => (FiberContainerVerticalPadding * 2) + FiberRadius;

        protected double FiberRadius { get; private set; }

        /// <summary>
        /// Works in surface pixels from e.Info, so FiberRadius is recomputed here unrounded and can
        /// differ from the layout value behind HeightRequest. Text size must be fitted before
        /// DrawFiberArray, which reads _textSize and _textHeight.
        /// </summary>
        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            var surface = e.Surface;
            var canvas = surface.Canvas;
            var info = e.Info;
            var rect = info.Rect;

            if (rect.Height == 0 || rect.Width == 0 || ViewModel == null)
                return;

            var colsCount = ViewModel.Cols;
            var rowsCount = ViewModel.Rows;

            FiberRadius = ComputeFiberRadius(rect.Width, colsCount);
            _textSize = CalculateTextSize(FiberRadius);

            DrawBackgroundBox(canvas, rect);
            DrawFiberArray(canvas, rect, FiberRadius, colsCount, rowsCount);
        }

        /// <summary>
        /// Starts at 36 and lowers the size by 1 until the total fiber count, the label with the
        /// most digits, fits within the oval size minus 10 both ways, stopping at 2 even if it
        /// still overflows; an oval size of 40 leaves 30 × 30. The measured height is kept for
        /// centring labels.
        /// </summary>
        private float CalculateTextSize(double dpiFiberRadius)
        {
            const int startSize = 36;
            const int min = 2;

            var padding = BackgroundBoxRadius;

            using (var paint = new SKPaint())
            {
                var rect = new SKRect();

                dpiFiberRadius -= padding;


                paint.TextSize = startSize;
                paint.MeasureText(ViewModel.Fibers.Count.ToString(), ref rect);

                while (rect.Height > dpiFiberRadius || rect.Width > dpiFiberRadius)
                {
                    paint.TextSize -= 1;
                    paint.MeasureText(ViewModel.Fibers.Count.ToString(), ref rect);

                    if (paint.TextSize == min)
                    {
                        break;
                    }
                }

                _textHeight = rect.Height;

                return paint.TextSize;
            }
        }

        /// <summary>
        /// Row i draws fibers i × columns up to (i + 1) × columns, so Fibers must hold at least
        /// Rows × Cols entries in row order.
        /// </summary>
        private void DrawFiberArray(SKCanvas canvas, SKRect rect, double fiberRadius, int columnCount, int rowCount)
        {
            var fibers = ViewModel.Fibers.ToArray();

            if (!fibers.Any()) return;

            var currentFiberRect = new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);

            currentFiberRect.Left += FiberContainerHorizontalPadding;
            currentFiberRect.Top += FiberContainerVerticalPadding;

            for (var i = 0; i < rowCount; i++)
            {
                // A single row is centred: Height here is the canvas height less the 3-unit top
                // padding, so height 60 and oval 20 give Top (57 − 20) / 2 = 18.5. Several rows
                // get 3 extra units before each.
                if (rowCount == 1)
                {
                    currentFiberRect.Top = (currentFiberRect.Height - (float)fiberRadius) / 2;
                }
                else
                {
                    currentFiberRect.Top += 3;
                }

                DrawFiberRow(canvas, currentFiberRect, fiberRadius, i * columnCount, (i + 1) * columnCount, fibers);
                currentFiberRect.Top += (float)(FiberContainerVerticalPadding + fiberRadius + FiberContainerVerticalPadding);
            }
        }

        /// <summary>
        /// Moving Left does not move Right, so Size is reassigned after each shift to keep ovals r
        /// square. Each fiber advances margin + r + margin; with margin 2 and r 12, ovals start at
        /// Left + 2, Left + 18, Left + 34.
        /// </summary>
        private void DrawFiberRow(SKCanvas canvas, SKRect rect, double fiberRadius, int startIndex, int endIndex, FiberMeasureViewModel[] fibers)
        {
            var fiberRect = new SKRect(rect.Left, rect.Top, (float)(fiberRadius), (float)(fiberRadius));

            for (var i = 0; i < endIndex - startIndex; i++)
            {
                var luckyIndex = i + startIndex;
                var measure = fibers[luckyIndex];

                fiberRect.Left += (float)(_fiberHorizontalMargin);
                fiberRect.Size = new SKSize((float)fiberRadius, (float)fiberRadius);

                DrawFiber(canvas, fiberRect, measure, luckyIndex);

                fiberRect.Left += (float)(fiberRadius + _fiberHorizontalMargin);
                fiberRect.Size = new SKSize((float)fiberRadius, (float)fiberRadius);
            }
        }

        protected void DrawFiber(SKCanvas canvas, SKRect rect, FiberMeasureViewModel measure, int sourceIndex)
        {
            using (var paint = new SKPaint())
            using (var border = new SKPaint())
            {
                border.StrokeWidth = BackgroundBoxBorderSize;
                border.Color = SKColors.White;
                border.Style = SKPaintStyle.Stroke;
                border.IsAntialias = true;

                paint.Style = SKPaintStyle.Fill;

                AssignShaderForStatus(paint, measure);
                DrawFiber(canvas, rect, measure, sourceIndex, paint, border);
            }
        }

        /// <summary>
        /// Fill first, outline on top. The rect is a copy, so moving Top only affects the label:
        /// oval centre plus half the text height is the baseline that centres the number, and
        /// resetting Size leaves Left and MidX unchanged.
        /// </summary>
        protected virtual void DrawFiber(SKCanvas canvas, SKRect rect, FiberMeasureViewModel measure, int sourceIndex, SKPaint fiberPaint, SKPaint border)
        {
            canvas.DrawOval(rect, fiberPaint);
            canvas.DrawOval(rect, border);



            if (measure.State != FiberState.Free)
            {
                rect.Top += (rect.Height + _textHeight) / 2;
                rect.Size = new SKSize((float)FiberRadius, (float)FiberRadius);

                DrawFiberText(canvas, rect, sourceIndex, _textSize);
            }
        }

        protected virtual void DrawFiberText(SKCanvas canvas, SKRect rect, int sourceIndex, float textSize)
        {
            using (var paint = new SKPaint())
            {
                paint.Color = SKColors.White;
                paint.IsAntialias = true;
                paint.IsStroke = false;
                paint.TextSize = _textSize;
                paint.TextAlign = SKTextAlign.Center;

                canvas.DrawText((sourceIndex + 1).ToString(), rect.MidX, rect.Top, paint);
            }
        }

        /// <summary>
        /// InAnalysis is dark; Analysed is pass or fail only when GlobalFiberResult holds a bool,
        /// else grey; every other state is grey.
        /// </summary>
        private void AssignShaderForStatus(SKPaint paint, FiberMeasureViewModel measure)
        {
            if (measure.State == FiberState.InAnalysis)
            {
                paint.Shader = InAnalysisShader;
            }
            else if (measure.State == FiberState.Analysed)
            {
                if (measure.GlobalFiberResult is bool result)
                {
                    paint.Shader = result ? PassShader : FailShader;
                }
                else
                {
                    paint.Shader = NotAnalysedShader;
                }
            }
            else
            {
                paint.Shader = NotAnalysedShader;
            }
        }

        private void DrawBackgroundBox(SKCanvas canvas, SKRect rect)
        {
            using (var borderPaint = new SKPaint())
            using (var backgroundPaint = new SKPaint())
            {
                backgroundPaint.Shader = BackgroundShader;
                backgroundPaint.Style = SKPaintStyle.Fill;

                borderPaint.StrokeWidth = BackgroundBoxBorderSize;
                borderPaint.Style = SKPaintStyle.Stroke;
                borderPaint.Color = new SKColor(77, 77, 77);

                canvas.DrawRoundRect(rect, new SKSize(BackgroundBoxRadius, BackgroundBoxRadius), backgroundPaint);
                canvas.DrawRoundRect(rect, new SKSize(BackgroundBoxRadius, BackgroundBoxRadius), borderPaint);
            }
        }
    }
}
