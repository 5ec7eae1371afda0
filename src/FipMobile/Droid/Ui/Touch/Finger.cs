/*
 * Tracks one touch pointer. The first Move after an Up records the start point and marks the
 * finger down. Later moves update the current position and the offset from the start, and Up
 * clears the down flag and offsets.
 */
using System;

namespace FipMobile.Droid.Ui.Touch
{
    /// <summary>
    /// This represents a finger on the Multi Touch surface
    /// It contains an X, Y based on the current position
    /// </summary>
    class Finger
    {
        private float _startX;
        private float _startY;

        public float X { get; private set; }
        public float Y { get; private set; }

        public float AccumulatedX { get; private set; }
        public float AccumulatedY { get; private set; }

        public bool IsDown { get; private set; }

        // =========================================================
        public void Up()
        {
            IsDown = false;

            AccumulatedX = 0;
            AccumulatedY = 0;
        }

        // =========================================================
        public void Move(float x, float y)
        {
            if (!IsDown)
            {
                IsDown = true;
                _startX = x;
                _startY = y;
            }

            X = x;
            Y = y;

            // Start minus current, so dragging 30 pixels to the right gives an AccumulatedX of
            // -30.
            AccumulatedX = _startX - x;
            AccumulatedY = _startY - y;
        }

        // =========================================================
        public float GetDistance(Finger finger)
        {
            // Straight-line distance between the two current positions; for example, (0,0) to
            // (3,4) gives 5.
            var dx = Math.Abs(X - finger.X);
            var dy = Math.Abs(Y - finger.Y);

            return (float) Math.Sqrt(dx*dx + dy*dy);
        }
    }
}
