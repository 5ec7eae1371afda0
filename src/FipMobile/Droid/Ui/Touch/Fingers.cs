/*
 * Turns raw multi-touch events into per-event pan and pinch values plus click and double-click
 * events. FingersMove compares the summed positions and looped finger spacing of the down fingers
 * before and after applying the event's pointer positions. It stores the spacing ratio as Scale
 * and the position shift as offsets, all reset at the start of each call. Cancel lifts all fingers
 * and, when asked to handle a click, starts a 200 ms timer. The timer raises Click if it
 * completes, or DoubleClick if a second Cancel cancels it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace FipMobile.Droid.Ui.Touch
{
    /// <summary>
    /// This class contains info about the fingers on the screen it handles up to 5 fingers
    /// </summary>
    class Fingers
    {
        public const float MinScale = 1f;

        /// <summary>
        /// Per-event offsets are kept only between these bounds: since SetNotDirty zeros XOffset
        /// first, a shift of 3 is dropped, 40 is kept and 150 is dropped.
        /// </summary>
        private const float _maxOffset = 100f;
        private const float _minOffset = 5f;

        FingerStates _fingerState;
        CancellationTokenSource _clickTaskToken;
        object _clickLock;
        /// <summary>
        /// Counts recent pan moves made while zoomed; each is undone 250 ms later, and Cancel skips
        /// click handling while the count is positive.
        /// </summary>
        int _moveCount;

        /// <summary>
        /// Fixed pool of five fingers indexed by pointer index; pointers beyond the fifth are
        /// ignored.
        /// </summary>
        private readonly Finger[] _fingers = { new Finger(), new Finger(), new Finger(), new Finger(), new Finger() };

        public float XOffset { get; private set; }
        public float YOffset { get; private set; }

        public float Scale { get; private set; }

        public float XScaleCenter { get; private set; }
        public float YScaleCenter { get; private set; }

        public bool ScaleChanged { get; private set; }

        public bool OffsetChanged { get; private set; }
        public bool IsDirty => ScaleChanged || OffsetChanged;

        public event EventHandler Click = delegate { };
        public event EventHandler DoubleClick = delegate { };

        // =========================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="Fingers"/> class.
        /// </summary>
        public Fingers()
        {
            _fingerState = FingerStates.Reset;
            _clickLock = new object();

            SetNotDirty();
        }

        // =========================================================
        public void SetNotDirty()
        {
            ScaleChanged = false;
            OffsetChanged = false;

            XOffset = 0;
            YOffset = 0;
            Scale = 1;
        }

        // =========================================================
        public void FingersMove(MotionEvent e, float currentScale)
        {
            // Scale and offsets describe only this event, not a running total.
            SetNotDirty();

            var count = Math.Min(_fingers.Length, e.PointerCount);

            var fingersDown = GetFingersDown();

            FingersInfo info0 = null;

            // A before-snapshot exists only when the event's pointer count equals the number of
            // fingers already down. On a new touch, or when a pointer is added or removed,
            // positions are updated but no pan or zoom is reported.
            if (count == fingersDown.Length)
            {
                info0 = new FingersInfo(fingersDown);

            }

            for (var index = 0; index < count; index++)
            {
                _fingers[index].Move(e.GetX(index), e.GetY(index));
            }

            // =========================================================
            if (info0 == null)
            {
                return;
            }
            var fingers = GetFingersDown();

            // Only Reset and SingleDown move forward; MultipleDown stays until Cancel resets it,
            // and the state is read only by this switch.
            switch (_fingerState)
            {
                case FingerStates.Reset:
                    if (fingers.Length == 1)
                    {
                        _fingerState = FingerStates.SingleDown;
                    }
                    else if (fingers.Length > 1)
                    {
                        _fingerState = FingerStates.MultipleDown;
                    }
                    break;
                case FingerStates.SingleDown:
                    if (fingers.Length > 1)
                    {
                        _fingerState = FingerStates.MultipleDown;
                    }
                    break;
            }

            var info1 = new FingersInfo(fingers);

            var p = (info1.AverageX - info0.AverageX);
            var s = (info1.AverageY - info0.AverageY);
            // Ratio of looped spacing after the move to before it. With one finger both totals are
            // 0, giving NaN, which the check below rejects; two fingers moving from 100 to 150
            // apart give 1.5.
            var sc = (info1.TotalDistance / info0.TotalDistance);

            // Scale was reset to 1, so a ratio of exactly 1 reports no zoom.
            if (!Single.IsNaN(sc) && !Single.IsInfinity(sc) && Math.Abs(sc - Scale) > Single.Epsilon)
            {
                ScaleChanged = true;
                Scale = sc;

                XScaleCenter = info1.AverageX;
                YScaleCenter = info1.AverageY;
            }

            if (Math.Abs(p - XOffset) > _minOffset && Math.Abs(p) < _maxOffset)
            {
                OffsetChanged = true;
                XOffset = p;
            }

            if (Math.Abs(s - YOffset) > _minOffset && Math.Abs(s) < _maxOffset)
            {
                OffsetChanged = true;
                YOffset = s;
            }

            // Counted only when the view is zoomed and offsets on both axes were recorded in this
            // event.
            if (Math.Abs(currentScale - 1) > Single.Epsilon && Math.Abs(XOffset) > Single.Epsilon && Math.Abs(YOffset) > Single.Epsilon)
            {
                if (_moveCount < 0)
                {
                    _moveCount = 0;
                }

                _moveCount++;

                // Keep the move marker for a while so that trailing touches are not taken as clicks.
                Task.Delay(250).ContinueWith(t => _moveCount--);
            }
        }

        /// <summary>
        /// Gets all fingers that are currently down on the screen.
        /// </summary>
        public Finger[] GetFingersDown()
        {
            return _fingers.Where(x => x.IsDown).ToArray();
        }

        // =========================================================
        public void FingerUp(int fingerIndex)
        {
            // Indexes past the five-finger pool are ignored.
            if (fingerIndex >= _fingers.Length)
            {
                return;
            }

            _fingers[fingerIndex].Up();
        }

        // =========================================================
        public void Cancel(bool handleClick)
        {
            // The first qualifying Cancel starts the 200 ms click timer; a second one within that
            // window cancels it, so the pair becomes a double click.
            if (handleClick && _moveCount <= 0)
            {
                lock (_clickLock)
                {
                    if (_clickTaskToken != null)
                    {
                        _clickTaskToken.Cancel();
                    }
                    else
                    {
                        _clickTaskToken = new CancellationTokenSource();

                        var task = Task.Delay(200, _clickTaskToken.Token);

                        // Each continuation clears the token before raising its event, so the next
                        // Cancel starts a fresh timer.
                        task.ContinueWith(t => OnClick(), TaskContinuationOptions.OnlyOnRanToCompletion);
                        task.ContinueWith(t => OnDoubleClick(), TaskContinuationOptions.OnlyOnCanceled);
                    }
                }
            }
            
            foreach (var finger in _fingers)
            {
                finger.Up();
            }

            _fingerState = FingerStates.Reset;
        }

        private void OnDoubleClick()
        {
            DisposeClickToken();
            DoubleClick(this, EventArgs.Empty);
        }

        private void OnClick()
        {
            DisposeClickToken();
            Click(this, EventArgs.Empty);
        }

        private void DisposeClickToken()
        {
            lock (_clickLock)
            {
                if (_clickTaskToken == null)
                {
                    return;
                }

                _clickTaskToken.Dispose();
                _clickTaskToken = null;
            }
        }

        public void Draw(Canvas canvas, float xOffset, float yOffset, float scaleFactor)
        {
            float totalX = 0;
            float totalY = 0;
            int count = 0;


            // Finger positions are in view pixels; multiplying by 1/scaleFactor and subtracting
            // the scaled offset maps them onto the zoomed canvas, so x 200, offset 50 and factor 2
            // give 75.
            float scaleRatio = 1.0f / scaleFactor;

            // Setup brush
            var brush = new Paint();
            brush.Color = Color.Blue;

            // Do not fill the circle.
            brush.SetStyle(Paint.Style.Stroke);

            foreach (var finger in _fingers)
            {
                if (finger.IsDown)
                {
                    var x = finger.X * scaleRatio - xOffset * scaleRatio;
                    var y = finger.Y * scaleRatio - yOffset * scaleRatio;

                    ++count;
                    totalX += x;
                    totalY += y;

                    canvas.DrawCircle(x, y, 30, brush);
                }
            }

            // The filled average marker is drawn only for two or more fingers.
            if (count > 1)
            {
                var avgX = totalX / count;
                var avgY = totalY / count;

                var brushAvg = new Paint();
                brushAvg.Color = Color.Red;

                // Fill the average circle.
                brushAvg.SetStyle(Paint.Style.Fill);

                canvas.DrawCircle(avgX, avgY, 30, brushAvg);
            }
        }
    }
}
