/*
 * Measures live video frame rate from Update calls and lets subclasses pick a target stream type
 * and factor from it. Confirmed values are the ones in use and are set only at construction here,
 * while targets are what UpdateTarget proposes. Modified becomes true when they differ, and a set
 * Modified restarts the measurement on the next Update.
 */
using System;
using Ralsanex.Fip.Extensions;

namespace Ralsanex.Fip.WiFi.Probe.LiveVideo
{
    public abstract class LiveVideoStrategyBase : ILiveVideoStrategy
    {
        /// <summary>
        /// Static, so all strategy instances share one frame rate.
        /// </summary>
        private static int _fps;
        private int _updateCount;
        private int _lastTick;

        public int Fps { get { return _fps; } protected set { _fps = value; } }
        public static int StaticFps { get { return _fps; } }
        public LiveVideoStreamType ConfirmedStream { get; private set; }
        public int ConfirmedFactor { get; private set; }
        public LiveVideoStreamType TargetStream { get; protected set; }
        public int TargetFactor { get; protected set; }

        public bool Modified { get; set; }

        protected LiveVideoStrategyBase(LiveVideoStreamType startingStreamType, int startingFactor)
        {
            ConfirmedStream = TargetStream = startingStreamType;
            ConfirmedFactor = TargetFactor = startingFactor;
            Modified = false;
        }

        public void Update()
        {
            if (_updateCount == 0 || Modified)
            {
                _updateCount = 1;
                _lastTick = Environment.TickCount;
            }
            else
            {
                _updateCount++;
                var currentTick = Environment.TickCount;
                // Elapsed whole seconds; a sample is taken only between 10 and 12 seconds, and a
                // longer gap restarts counting.
                var ticks = (currentTick - _lastTick) / 1000;
                if (ticks >= 10)
                {
                    if (ticks > 12)
                    {
                        _updateCount = 1;
                        _lastTick = Environment.TickCount;
                    }
                    else
                    {
                        Fps = _updateCount / ticks;
                        // Keeps the frames not accounted for plus one: 53 updates over 10 seconds
                        // give Fps 5 and leave _updateCount at 4.
                        _updateCount -= Fps * ticks - 1;
                        _lastTick = currentTick;
                        UpdateTarget();
                        if (TargetFactor != ConfirmedFactor || TargetStream != ConfirmedStream)
                        {
                            Modified = true;
                        }
                    }
                }
            }
        }

        protected abstract void UpdateTarget();

    }
}
