/*
 * Draws a battery icon on a custom Android view: a gray stem and body, a fill that rises from the
 * bottom to a rounded-up charge level, and a white arrow shape while recharging. Callers push
 * state through SetBatteryLevel, which stores it and invalidates so that OnDraw repaints. OnDraw
 * picks the fill color from the level and the charging flag, then turns the displayed level into a
 * fill height, using the display density to size the outline and inner margins. The two arrow
 * paths are built on the first draw while recharging and then reused, so they keep the view size
 * of that first draw.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace FipMobile.Droid.Ui.Controls
{
    class AndroidBatteryLevelView : View
    {
        /// <summary>
        /// Raw level as passed in; FilterBatteryLevel rounds it only for drawing.
        /// </summary>
        private int _batteryLevel;
        private bool _batteryRecharging;

        /// <summary>
        /// All three paints are created once in the constructor; OnDraw only recolors _level.
        /// </summary>
        private readonly Paint _level;
        private readonly Paint _background;
        private readonly Paint _recharging;

        /// <summary>
        /// Arrow halves, created on the first recharging draw and never rebuilt afterwards.
        /// </summary>
        private Path _topPath;
        private Path _bottomPath;

        public AndroidBatteryLevelView(Context context) : base(context)
        {
            _level = new Paint {
                                     AntiAlias = true,
                                     Color = Android.Graphics.Color.Blue
                                 };
            _level.SetStyle(Paint.Style.FillAndStroke);
            _background = new Paint {
                                     AntiAlias = true,
                                     Color = Android.Graphics.Color.Gray
                                 };
            _background.SetStyle(Paint.Style.FillAndStroke);

            _recharging = new Paint {
                                     AntiAlias = true,
                                     Color = Android.Graphics.Color.White
                                 };
            _recharging.SetStyle(Paint.Style.FillAndStroke);
        }

        public void SetBatteryLevel(int batteryLevel, bool batteryRecharging)
        {
            _batteryLevel = batteryLevel;
            _batteryRecharging = batteryRecharging;
            // Only schedules a repaint; the new values take effect in OnDraw.
            Invalidate();
        }

        private Android.Graphics.Color GetBatteryColor()
        {
            // Red only when the level is 5 or below and not charging: level 5 while charging stays
            // blue, level 5 on battery turns red.
            if (_batteryLevel > 5 || _batteryRecharging)
            {
                return Android.Graphics.Color.Blue;
            }
            return Android.Graphics.Color.Red;
        }

        /// <summary>
        /// Rounds up to the next multiple of ten, with special cases: 95 and above shows 100, 90 to
        /// 94 shows 95, and 1 or less shows 1. Examples: 43 gives 40, then 50; 40 stays 40; 2 gives
        /// 0, then 10; 0 gives 1.
        /// </summary>
        private int FilterBatteryLevel()
        {
            if (_batteryLevel >= 95)
            {
                return 100;
            }
            if (_batteryLevel >= 90)
            {
                return 95;
            }
            if (_batteryLevel <= 1)
            {
                return 1;
            }
            var shownValue = (_batteryLevel/10) * 10;
            if (shownValue != _batteryLevel)
            {
                return shownValue + 10;
            }
            return shownValue;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            _level.Color = GetBatteryColor();

            var metrics = Context.Resources.DisplayMetrics;
            // Stem height (2dp) and the gap kept between the body edge and the fill (1dp), in
            // pixels.
            var outline = 2 * metrics.Density;
            var inner = 1 * metrics.Density;

            var filteredBatteryLevel = FilterBatteryLevel();

            var filledPercent = filteredBatteryLevel / 100f;

            // The fill spans from 1dp above the bottom up to top. With Height 100, density 1 and a
            // displayed level of 50, theoreticBottom is 99 and top is 49.5.
            var theoreticBottom = Height - inner;
            var top = theoreticBottom - theoreticBottom * filledPercent;

            // battery filling cannot interfere with stem
            top = Math.Max(top, outline + inner);

            // stem left, top, right, bottom   
            var stemL = Width/4;
            // Integer division puts the stem over the middle half of the width, from Width/4 to
            // Width/4 + Width/2, with height outline.
            var stemW = Width/2;
            canvas.DrawRect(stemL, 0f, stemL + stemW, outline, _background);

            // battery
            canvas.DrawRect(0f, outline, Width, Height, _background);

            // filling
            canvas.DrawRect(inner, top, Width - inner, theoreticBottom, _level);

            // recharging
            if (!_batteryRecharging)
            {
                // Without charging, the drawing ends with the body and fill.
                return;
            }
            var middle = Width / 2;

            var stemEnd = stemL + stemW;
            // arrow on
            var bitSpace = outline * 3;
            // Split point between the upper and lower arrow halves; the upper half starts bitSpace
            // (three outlines) below the top.
            var middleY = Height / 2;
            var bottomPoint = Height - outline;
            // Both constants are zero, so each coordinate that uses them reduces to middle, stemL
            // or stemEnd.
            const int posOffset = 0;

            const int width = 0;

            // Upper half: a quadrilateral from (middle, bitSpace) to (stemEnd, bitSpace), down to
            // (middle, middleY), then across to (stemL, middleY).
            if (_topPath == null)
            {
                _topPath = new Path();
                _topPath.MoveTo(middle + posOffset, bitSpace);
                _topPath.LineTo(stemEnd, bitSpace);
                _topPath.LineTo(middle + posOffset, middleY);
                _topPath.LineTo(stemL - width, middleY);
                _topPath.Close();
            }
            canvas.DrawPath(_topPath, _recharging);

            // Lower half: a triangle from (middle, middleY) to (stemEnd, middleY), down to
            // (middle, bottomPoint), which is one outline above the bottom.
            if (_bottomPath == null)
            {
                _bottomPath = new Path();
                _bottomPath.MoveTo(middle - posOffset, middleY);
                _bottomPath.LineTo(stemEnd + width, middleY);
                _bottomPath.LineTo(middle - posOffset, bottomPoint);
                _bottomPath.Close();
            }
            canvas.DrawPath(_bottomPath, _recharging);
        }
    }
}
