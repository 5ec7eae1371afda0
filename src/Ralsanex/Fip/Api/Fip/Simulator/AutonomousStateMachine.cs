/*
 * Runs an unattended capture cycle by deciding, from the time spent in each state, when a
 * simulated capture-button press should fire. The first call to IsCaptureButtonPress in a state
 * starts a timer, and a later call returns true once that state's timeout has passed. The caller
 * then reports progress through SimulateCapture, AnalysisStarted and CaptureButtonPressDismissed,
 * which move the state. A fired press is remembered in a flag, so a dismissal advances Start,
 * Capture or ReturnToStart only after a press. When constructed inactive, every method returns
 * without doing anything.
 */
using System;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    internal class AutonomousStateMachine
    {
        private enum AutonomousState
        {
            Start,
            Capture,
            DismissAfterAnalysis,
            ReturnToStart,
            Idle
        }

        #region ** fields **
        /// <summary>
        /// Starts at Start and is changed only by SimulateCapture, AnalysisStarted and
        /// CaptureButtonPressDismissed.
        /// </summary>
        private AutonomousState _autonomousState;
        /// <summary>
        /// Holds the Environment.TickCount value at which the current wait began; zero means no
        /// wait is running, so the next poll starts one.
        /// </summary>
        private int _currentStateTickCount;
        /// <summary>
        /// Set when a press fires and consumed by CaptureButtonPressDismissed, which advances
        /// Start, Capture or ReturnToStart only while this flag is set.
        /// </summary>
        private bool _captureButtonPress;
        #endregion

        #region ** properties **
        public bool IsActive { get; private set; }
        #endregion

        public AutonomousStateMachine(bool activate)
        {
            IsActive = activate;
            _autonomousState = AutonomousState.Start;
        }

        /// <returns>true when captureButton need to be press</returns>
        public bool IsCaptureButtonPress()
        {
            if (!IsActive)
            {
                return false;
            }
            // Each state has its own wait: Start 3000 ms, Capture 1000 ms, ReturnToStart 15000 ms.
            // DismissAfterAnalysis and Idle never press.
            int timeout = 0;

            switch (_autonomousState)
            {
                case AutonomousState.Start:
                    timeout = 3000;
                    break;
                case AutonomousState.Capture:
                    timeout = 1000;
                    break;
                case AutonomousState.ReturnToStart:
                    timeout = 15000;
                    break;
                case AutonomousState.DismissAfterAnalysis:
                case AutonomousState.Idle:
                    return false;
            }

            // A state not matched above keeps a timeout of zero and never presses.
            if (timeout == 0)
            {
                return false;
            }

            // The first poll only records the start time; for example, a first poll at tick 10000
            // in Start fires on the first later poll after tick 13000.
            if (_currentStateTickCount == 0)
            {
                _currentStateTickCount = Environment.TickCount;
                return false;
            }

            // In the default unchecked context, this int subtraction still gives the right elapsed
            // time when TickCount wraps around.
            if ((Environment.TickCount - _currentStateTickCount) > timeout)
            {
                Log.LogInfo(this, "IsCaptureButtonPress: " + _autonomousState);
                // Resetting the timer makes a later poll in the same state start a new wait
                // instead of pressing again at once.
                _currentStateTickCount = 0;
                _captureButtonPress = true;
                return true;
            }
            return false;
        }

        public void SimulateCapture()
        {
            if (!IsActive)
            {
                return;
            }
            // A capture leaves Start unchanged; from any other state, including Idle and
            // DismissAfterAnalysis, it moves to Capture.
            if (_autonomousState != AutonomousState.Start)
            {
                _autonomousState = AutonomousState.Capture;
            }
            Log.LogInfo(this, "SimulateCapture: " + _autonomousState);
        }

        public void AnalysisStarted()
        {
            if (!IsActive)
            {
                return;
            }
            // This state can be entered from any state. Its next dismissal moves to ReturnToStart
            // without needing a fired press.
            _autonomousState = AutonomousState.DismissAfterAnalysis;
            Log.LogInfo(this, "AnalysisStarted");
        }

        public void CaptureButtonPressDismissed()
        {
            if (!IsActive)
            {
                return;
            }
            AutonomousState nextState = _autonomousState;

            // Start or Capture go to Idle, and ReturnToStart goes back to Start, but both only
            // after a fired press. DismissAfterAnalysis always goes to ReturnToStart, and Idle
            // stays where it is.
            switch (_autonomousState)
            {
                case AutonomousState.Start:
                case AutonomousState.Capture:
                    if (_captureButtonPress)
                    {
                        _captureButtonPress = false;
                        nextState = AutonomousState.Idle;
                    }
                    break;
                case AutonomousState.DismissAfterAnalysis:
                    nextState = AutonomousState.ReturnToStart;
                    break;
                case AutonomousState.ReturnToStart:
                    if (_captureButtonPress)
                    {
                        _captureButtonPress = false;
                        nextState = AutonomousState.Start;
                    }
                    break;
            }

            // The log line is written before the assignment so it shows both the old and the new
            // state.
            Log.LogInfo(this, String.Format("CaptureButtonPressDismissed old:{0} new:{1}", _autonomousState, nextState));
            _autonomousState = nextState;
        }
    }
}
