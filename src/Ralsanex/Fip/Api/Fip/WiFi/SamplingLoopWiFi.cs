/*
 * Drives periodic probe commands over WiFi with a one-shot timer that is re-armed after each run,
 * aiming at a 100 ms cycle. On each tick the counter is incremented and due repeating commands are
 * pushed into the CommandQueue under _watchLock. EnableNotifications is due every 50 ticks,
 * Sampling every 2, and LiveVideo at a rate set by autofocus and capture state. The queue is then
 * processed on the FIP thread, and after more than four sampling pushes UpdateProbe is called
 * there too. Start creates the queue and timer, Stop disposes them, and the setter overrides send
 * one-off commands straight to the processor, bypassing the queue.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.Api.Measures;

namespace Ralsanex.Fip.Api.Fip.WiFi
{
    internal class SamplingLoopWiFi : SamplingLoop
    {
        private const int HeartbeatDelay = 5000;

        private int _samplingCount = 0;

        /// <summary>
        /// Target cycle in milliseconds, so 50 ticks is about 5 seconds.
        /// </summary>
        private const int TimerPeriod = 100;

        private const int LiveVideoUpdateCount = 1;
        private const int SamplingUpdateCount = 2;
        private const int HeartbeatUpdateCount = 50;
        /// <summary>
        /// UpdateProbe starts once _samplingCount exceeds this. With sampling on ticks 2, 4, 6, 8
        /// and 10, that is tick 10, about one second in.
        /// </summary>
        private const int QuietSamplingCyclesAfterConnection = 4;

        /// <summary>
        /// Live-video divisors: 4 ticks when the connector is not three-capture, 10 when it is, and
        /// Int32.MaxValue, which the tick counter would have to reach before it pushed.
        /// </summary>
        private const int LiveVideoThrottleSF = 4;
        private const int LiveVideoThrottleMF = 10;
        private const int LiveVideoThrottleInfinite = Int32.MaxValue;

        private readonly ICommandProcessor _commandProcessor;
        private readonly Dictionary<CommandType, CommandValue> _watches;
        private readonly object _watchLock;

        private System.Threading.Timer _timer;
        private int _timerUpdateCount;

        private CommandQueue _commandQueue;

        public SamplingLoopWiFi(ICommandProcessor commandProcessor, IFipThread fipThread, FipHandle fipHandle)
            :base(fipHandle, fipThread)
        {
            _commandProcessor = commandProcessor;

            // Starts with EnableNotifications only. Pause clears every watch, and Unpause restores
            // only this one.
            _watches = new Dictionary<CommandType, CommandValue>
            {
                { CommandType.EnableNotifications, new CommandValue() },
            };
            _watchLock = new object();
        }

        public bool IsRunning()
        {
            return _commandQueue != null;
        }

        internal override void Start()
        {
            lock (_watchLock)
            {
                if (_commandQueue != null)
                    return;

                _commandQueue = new CommandQueue(_commandProcessor);
                _timerUpdateCount = 0;
                // Due time 0 with an infinite period fires once immediately. RestartTimer re-arms
                // it after each run, so callbacks never overlap.
                _timer = new System.Threading.Timer(UpdateLoop, null, 0, System.Threading.Timeout.Infinite);
            }
        }

        internal override void Stop()
        {
            lock (_watchLock)
            {
                if (_commandQueue == null)
                    return;

                _commandQueue.Dispose();
                _commandQueue = null;
                // A null timer stops RestartTimer from re-arming after a callback that is still in
                // flight.
                _timer.Dispose();
                _timer = null;
            }
        }

        public void Pause()
        {
            lock (_watchLock)
            {
                _watches.Clear();
            }
        }

        public void Unpause()
        {
            AddRepeatingCommand(CommandType.EnableNotifications, new CommandValue());
        }

        public void AddRepeatingCommand(CommandType commandType, CommandValue commandValue)
        {
            lock (_watchLock)
                _watches[commandType] = commandValue;
        }

        public void RemoveRepeatingCommand(CommandType commandType)
        {
            lock (_watchLock)
                _watches.Remove(commandType);
        }

        public bool RepeatingCommandExists(CommandType commandType)
        {
            lock (_watchLock)
                return _watches.ContainsKey(commandType);
        }

        private void UpdateLoop(object obj)
        {
            var startTick = Environment.TickCount;

            try
            {
                CommandQueue commandQueue = null;

                lock (_watchLock)
                {
                    // Stop may have run between the timer firing and this check; the finally block
                    // still calls RestartTimer, which returns because the timer is null.
                    if (!IsRunning())
                        return;

                    _timerUpdateCount++;

                    foreach (var kvp in _watches)
                    {
                        var update = false;

                        switch (kvp.Key)
                        {
                            case CommandType.EnableNotifications:
                                // Every 50th tick, about every 5 seconds.
                                update = _timerUpdateCount % 50 == 0;
                                break;
                            case CommandType.LiveVideo:
                                var liveVideoRate = GetLiveVideoRate();
                                // With a rate of 4, the command is pushed on ticks 4, 8, 12 and so
                                // on.
                                update = _timerUpdateCount % liveVideoRate == 0;
                                break;
                            case CommandType.Sampling:
                                update = _timerUpdateCount % SamplingUpdateCount == 0;
                                if (update)
                                    ++_samplingCount;
                                break;
                        }

                        if (update)
                            PushCommand(kvp);
                    }

                    // The queue is captured under the lock. If Stop disposes it meanwhile,
                    // ProcessCommands returns early because the queue no longer accepts work.
                    commandQueue = _commandQueue;
                }

                if (commandQueue != null)
                {
                    // EnqueueWait blocks this callback until the FIP thread finishes, so the timer
                    // is not re-armed until the commands have been sent.
                    _fipThread.EnqueueWait(() =>
                        {
                            commandQueue.ProcessCommands();

                            if (_samplingCount > QuietSamplingCyclesAfterConnection)
                                UpdateProbe();
                        });
                }

            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }
            finally
            {
                RestartTimer(startTick);
            }
        }

        private int GetLiveVideoRate()
        {
            // An autofocus in progress takes precedence over the capture state.
            if (_fipHandle.Sample.AutoFocusInProgress)
            {
                if (!_fipHandle.Connector.IsThreeCapture())
                    return LiveVideoThrottleSF;
                else
                    return LiveVideoThrottleMF;
            }

            if (_fipHandle.MeasureInfo.CaptureState == CaptureState.AutoFocus || _fipHandle.MeasureInfo.CaptureState == CaptureState.Ready)
            {
                if (!_fipHandle.Connector.IsThreeCapture())
                    return LiveVideoThrottleSF;
                else
                    return LiveVideoThrottleInfinite;
            }
            // Otherwise live video is pushed on every tick.
            return LiveVideoUpdateCount;
        }

        private void RestartTimer(int startTick)
        {
            try
            {
                lock (_watchLock)
                {
                    if (_timer == null)
                        return;

                    // A 30 ms cycle re-arms in 70 ms, and a 150 ms cycle re-arms immediately.
                    var elapsedTicks = Environment.TickCount - startTick;
                    if (elapsedTicks > TimerPeriod)
                        _timer.Change(0, System.Threading.Timeout.Infinite);
                    else
                        _timer.Change(TimerPeriod - elapsedTicks, System.Threading.Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }
        }

        private void PushCommand(KeyValuePair<CommandType, CommandValue> commandWatch)
        {
            // Called from UpdateLoop while _watchLock is held.
            if (_commandQueue != null)
                _commandQueue.PushCommand(commandWatch.Key, commandWatch.Value);
        }

        protected override void SetConnector(ConnectorType connector)
        {
            var fiberType = connector.GetFiberType();
            // The fiber type derived from the connector is sent as an int.
            _commandProcessor.ProcessCommand(CommandType.SetConnector, new AckCommandValue<int>((int)fiberType));
        }

        protected override void SetTip(Tip tip)
        {
            _commandProcessor.ProcessCommand(CommandType.SetTip, new TipCommandValue(tip));
        }

        protected override void SetMagnification(Magnification magnification)
        {
            _commandProcessor.ProcessCommand(CommandType.SetMagnification, new AckCommandValue<int>((int)magnification));
        }

        protected override void SetAutoBrightness(bool autoBrightness)
        {
            // Turning auto brightness on sends brightness 50; turning it off sends nothing.
            if (autoBrightness)
                _commandProcessor.ProcessCommand(CommandType.SetBrightness, new AckCommandValue<int>(50));
        }

        protected override void SetBrightness(int brightness)
        {
            _commandProcessor.ProcessCommand(CommandType.SetBrightness, new AckCommandValue<int>(brightness));
        }

        protected override void SetAutoCenter(bool autoCenter)
        {
            _commandProcessor.ProcessCommand(CommandType.SetAutoCenter, new AckCommandValue<bool>(autoCenter));
        }

        protected override void SetAutoFocus(bool autoFocus)
        {
            _commandProcessor.ProcessCommand(CommandType.SetAutoFocus, new AckCommandValue<bool>(autoFocus));
        }

        protected override void SetAutoCapture(bool autoCapture)
        {
            _commandProcessor.ProcessCommand(CommandType.SetAutoCapture, new AckCommandValue<bool>(autoCapture));
        }

        protected override void ResetAutoFocus()
        {
            _commandProcessor.ProcessCommand(CommandType.ResetAutoFocus, new AckCommandValue());
        }

        protected override void SetCladdingSize(int claddingSize)
        {
            _commandProcessor.ProcessCommand(CommandType.SetCladdingSize, new AckCommandValue<int>(claddingSize));
        }
    }
}
