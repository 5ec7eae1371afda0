/*
 * Paints a vertical bar that shows a focus level as a percentage of the view height, filled from
 * the bottom in a color chosen by a likeliness rating, with an optional thin black marker at a
 * maximum level. SetFocus stores the three values and asks for a repaint only while the view is
 * shown. OnDraw clears the view to gray and then draws the fill and the marker at heights computed
 * by GetTop.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Ralsanex.Fip.Models;
using Ralsanex.Mvvm;
using Xamarin.Forms.Platform.Android;
using FipMobile.Ui;
using Color = Android.Graphics.Color;

namespace FipMobile.Droid.Ui.Controls
{
    class AndroidFocusView : View
    {
        private int _focusLevel;
        private int _maxFocusLevel;
        private FocusLikeliness _focusType;

        /// <summary>
        /// OnDraw indexes this map directly, so a likeliness value other than the three keys added
        /// here would throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<FocusLikeliness, Color> _colors;

        private readonly Paint _background;
        private readonly Paint _focus;
        private readonly Paint _maxFocus;

        public AndroidFocusView(Context context) : base(context)
        {
            _colors = new Dictionary<FocusLikeliness, Color>();
            _colors.Add(FocusLikeliness.Low, Styles.FailColor.ToAndroid());
            _colors.Add(FocusLikeliness.Medium, Color.Yellow);
            _colors.Add(FocusLikeliness.High, Styles.FocusPassColor.ToAndroid());

            _background = new Paint {
                                     AntiAlias = true,
                                     Color = Android.Graphics.Color.Gray
                                 };
            _background.SetStyle(Paint.Style.FillAndStroke);

            // The High color is only a starting value; OnDraw sets the color on every draw.
            _focus = new Paint {
                                     AntiAlias = true,
                                     Color = _colors[FocusLikeliness.High]
                                 };
            _focus.SetStyle(Paint.Style.FillAndStroke);

            _maxFocus = new Paint {
                                     AntiAlias = true,
                                     Color = Android.Graphics.Color.Black
                                 };
            _maxFocus.SetStyle(Paint.Style.FillAndStroke);
        }

        public void SetFocus(int focusLevel, int maxFocusLevel, FocusLikeliness focusType)
        {
            _focusType = focusType;
            _focusLevel = focusLevel;
            _maxFocusLevel = maxFocusLevel;
            try
            {
                // A hidden view is not invalidated, and any exception raised by the view is logged
                // instead of passed to the caller.
                if (IsShown)
                {
                    Invalidate();
                }
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            canvas.DrawPaint(_background);

            // This early return also skips the max-level marker, even when _maxFocusLevel is
            // positive.
            if (_focusLevel < 2)
            {
                // we do not want to show any light that would be too low to see
                return;
            }

            var top = GetTop(canvas, _focusLevel);
            _focus.Color = _colors[_focusType];

            canvas.DrawRect(0f, top, Width, Height, _focus);
            // A zero or negative max level draws no marker.
            if (_maxFocusLevel <= 0)
            {
                return;
            }

            var maxFocusTop = GetTop(canvas, _maxFocusLevel);

            // The marker is a 3-pixel band that starts at the max-level height and runs downward.
            canvas.DrawRect(0, maxFocusTop, Width, maxFocusTop + 3, _maxFocus);
        }

        /// <summary>
        /// Converts a percentage level to a y coordinate measured from the top: level 75 on Height
        /// 200 gives 200 × 0.25 = 50. Levels above 100 give a negative y.
        /// </summary>
        private float GetTop(Canvas canvas, int level)
        {
            var percent = level/100f;
            var value = Height*(1f - percent);

            return value;
        }
    }
}
