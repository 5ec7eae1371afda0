/*
 * Draws the MPO connector from MpoConnectorView and lets the user pick a fiber by touch. Press and
 * move mark the cell under the finger as the hover index. Release clears the hover and, when the
 * point maps to an existing fiber, asks the view model to change the selected index. The selected
 * fiber is drawn with a 3-pixel black antialiased border. A SelectedIndex change from the view
 * model only repaints the surface on the main thread and is not passed to the base handler.
 */
using System.ComponentModel;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    class SelectableMpoConnectorView : MpoConnectorView
    {
        private const int NoneHoverIndex = -1;

        private int _hoverIndex = NoneHoverIndex;

        public SelectableMpoConnectorView(SelectableMpoConnectorViewModel connectorViewModel) : base(connectorViewModel)
        {
            EnableTouchEvents = true;
            Touch += SelectableMpoConnectorView_Touch;
        }
        
        private void SelectableMpoConnectorView_Touch(object sender, SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    HandleTouchesPressed(e.Location);
                    break;
                case SKTouchAction.Moved:
                    HandleTouchesMoved(e.Location);
                    break;
                case SKTouchAction.Released:
                    HandleTouchesEnded(e.Location);
                    break;
                case SKTouchAction.Cancelled:
                    HandleTouchesCancelled(e.Location);
                    break;
            }

            // Marking every touch as handled keeps SkiaSharp delivering the later move and release
            // events of the same gesture.
            e.Handled = true;
        }

        #region Hover

        private bool IsHover(int index)
        {
            return (_hoverIndex == index);
        }

        private void DisableHover()
        {
            _hoverIndex = NoneHoverIndex;
        }

        private void SetHover(int index)
        {
            _hoverIndex = index;
            InvalidateSurface();
        }

        #endregion
        private bool IsSelected(int index)
        {
            if (ViewModel == null) return false;
            return index == ViewModel.SelectedIndex;
        }

        /// <summary>
        /// Maps a point to a row-major cell index by dividing by the cell size and truncating. For
        /// example, with cells 50 wide and 40 high and 4 columns, the point (120, 90) gives col 2,
        /// row 2 and index 10.
        /// </summary>
        private int IndexForPosition(SKPoint point)
        {
            if (ViewModel == null) return NoneHoverIndex;
            var colIndex = point.X / FiberCellWidth;
            var rowIndex = point.Y / FiberCellHeight;
            var col = (int)colIndex;
            var row = (int) rowIndex;
            var pos = col + ViewModel.Cols * row;
            return pos;
        }

        private bool IsSelectedIndexValid(int index)
        {
            if (ViewModel == null) return false;
            // Valid indices run from 0 to the fiber count minus one. The -1 of NoneHoverIndex and
            // any index past the last fiber are rejected.
            return index > NoneHoverIndex && index < ViewModel.Fibers.Count;
        }

        protected override void DrawFiber(SKCanvas canvas, SKRect rect, FiberMeasureViewModel measure, int sourceIndex, SKPaint paint, SKPaint border)
        {
            if ( IsSelected(sourceIndex))
            {
                // This paint is disposed right after the base draw. Fibers that are not selected
                // use the border passed in by the caller.
                using (var selectedBorder = new SKPaint())
                {
                    selectedBorder.StrokeWidth = 3;
                    selectedBorder.Color = SKColors.Black;
                    selectedBorder.Style = SKPaintStyle.Stroke;
                    selectedBorder.IsAntialias = true;
                    base.DrawFiber(canvas, rect, measure, sourceIndex, paint, selectedBorder);
                }
            }
            else
            {
                base.DrawFiber(canvas, rect, measure, sourceIndex, paint, border);
            }
        }

        protected override void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedIndex")
            {
                // The method returns before calling the base handler, so a selection change causes
                // only a repaint, which is posted to the main thread.
                Device.BeginInvokeOnMainThread(InvalidateSurface);
                return;
            }

            base.ViewModelOnPropertyChanged(sender, e);
        }

        public void HandleTouchesPressed(SKPoint e)
        {
            var index = IndexForPosition(e);
            if (IsSelectedIndexValid(index))
            {
                SetHover(index);
            }
        }

        public void HandleTouchesEnded(SKPoint e)
        {
            // Hover ends on release whether or not the finger lands on a valid cell. The closing
            // InvalidateSurface repaints in both cases.
            DisableHover();
            var index = IndexForPosition(e);
            if (IsSelectedIndexValid(index))
            {
                if (ViewModel != null)
                {
                    ViewModel.ChangeSelectedIndex(index);
                }
            }

            InvalidateSurface();
        }

        public void HandleTouchesMoved(SKPoint e)
        {
            var index = IndexForPosition(e);
            if (IsSelectedIndexValid(index))
            {
                SetHover(index);
            }
        }

        public void HandleTouchesCancelled(SKPoint e)
        {
            // A cancelled touch clears the hover but never changes the selection.
            DisableHover();
            InvalidateSurface();
        }
    }
}
