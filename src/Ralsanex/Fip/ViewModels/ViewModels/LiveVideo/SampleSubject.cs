/*
 * Polls the probe handle for samples on a one-shot 100 ms timer that re-arms itself while any
 * sampling flag is set, and publishes each sample through a property change. Bad connection
 * statuses are handled once: the connection is dropped and, for some statuses, a message is shown,
 * until a good sample clears that state. Initialize must supply the connection service before a
 * bad status arrives, because HandleProbeStatus uses it.
 */
using System;
using System.Threading;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.LiveVideo
{
    public class SampleSubject : NotifierObject
    {
        public static string PropertySample = "Sample";

        /// <summary>
        /// Bit flags, so live video and sampling can be set and cleared on their own; the timer
        /// runs while either bit is set.
        /// </summary>
        [Flags]
        private enum SamplingFlags
        {
            NoFlag = 0,
            LiveVideo = 1,
            Sampling = 2
        }

        private const int TimerPeriod = 100;

        private readonly IUserMessageHandler _userMessageViewModel;
        private readonly NextTestParameter _nextTestParameter;
        private readonly System.Threading.Timer _timer;
        private IConnectionService _connectionService;
        private SamplingFlags _samplingFlags;
        private FipSample _sample;
        private bool _errorHandled;
        private readonly ConnectionInfoBase _connectionInfo;

        public SampleSubject(IUserMessageHandler userMessageViewModel, NextTestParameter nextTestParameter, ConnectionInfoBase connectionInfo)
        {
            _userMessageViewModel = userMessageViewModel;
            _nextTestParameter = nextTestParameter;
            _connectionInfo = connectionInfo;

            // Created stopped; SetSamplingFlag arms it.
            _timer = new Timer(UpdateLoop, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void Initialize(IConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        public FipSample Sample
        {
            get { return _sample; }
            // Assignment always notifies, even when the same sample or null is assigned again.
            private set
            {
                _sample = value;
                OnPropertyChanged(PropertySample);
            }
        }

        public Action LiveVideoUpdateAction { get; set; }

        public bool SamplingRunning
        {
            get { return (_samplingFlags & SamplingFlags.Sampling) != 0; }
        }

        public void StartLiveVideo()
        {
            FipHandle handle;
            if (_connectionInfo.GetValidHandle(out handle))
            {
                CmaxApi.Current.Fip.StartLiveVideo(handle);
            }
        }

        public void StopLiveVideo()
        {
            FipHandle handle;
            if (_connectionInfo.GetValidHandle(out handle))
            {
                CmaxApi.Current.Fip.StopLiveVideo(handle);
            }
        }

        public void StartSampling()
        {
            // The flag is set before the handle check, so polling starts even when there is no
            // valid handle yet.
            SetSamplingFlag(SamplingFlags.Sampling);
            FipHandle handle;
            if (_connectionInfo.GetValidHandle(out handle))
            {
                // The capture button is dismissed before sampling starts on the same handle.
                CmaxApi.Current.Fip.DismissCaptureButton(handle);
                CmaxApi.Current.Fip.StartSampling(handle);
            }
        }

        public void StopSampling()
        {
            ResetSamplingFlag(SamplingFlags.Sampling);
            FipHandle handle;
            if (_connectionInfo.GetValidHandle(out handle))
            {
                CmaxApi.Current.Fip.StopSampling(handle);
            }
        }

        private void SetSamplingFlag(SamplingFlags flag)
        {
            _samplingFlags |= flag;

            // Reached only when NoFlag was passed in and no flag was already set, so the timer is
            // not armed.
            if (_samplingFlags == SamplingFlags.NoFlag)
                return;

            // One-shot: fires once after 100 ms, and UpdateLoop re-arms it.
            _timer.Change(TimerPeriod, Timeout.Infinite);
        }

        private void ResetSamplingFlag(SamplingFlags flag)
        {
            _samplingFlags &= ~flag;

            if (_timer == null || _samplingFlags != SamplingFlags.NoFlag)
                return;

            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a timer thread; each run publishes at most one sample and schedules the next
        /// run.
        /// </summary>
        private void UpdateLoop(object obj)
        {
            if (_timer == null)
                return;

            // Stopped first so a slow run is not overlapped by the next tick; the finally block
            // re-arms it.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);

            try
            {
                if ((_samplingFlags & SamplingFlags.Sampling) == 0)
                    return;
                FipSample sample = _connectionInfo.FipHandle.Sample;
                if (sample != null)
                {
                    if (sample.ConnectionStatus != FipConnectionStatus.Ok)
                    {
                        // A status already handled is not handled again; the sample is withheld
                        // until a good one arrives.
                        if (_errorHandled)
                            return;

                        // Statuses that HandleProbeStatus does not recognise return false, so the
                        // sample is still published.
                        if (HandleProbeStatus(sample.ConnectionStatus))
                            return;
                    }
                }
                else
                {
                    if (!_connectionInfo.FipHandleIsValid())
                    {
                        // Clearing both flags stops the finally block from re-arming, so polling
                        // ends with the dead connection.
                        ResetSamplingFlag(SamplingFlags.LiveVideo | SamplingFlags.Sampling);

                        if (HandleProbeStatus(FipConnectionStatus.ConnectionFailure))
                            return;
                    }
                }

                // Changed control settings are saved once, with the flag cleared before the save.
                if (_connectionInfo.FipHandle.Controls.Changed)
                {
                    _connectionInfo.FipHandle.Controls.Changed = false;

                    _nextTestParameter.Save();
                }

                // Also reached with a null sample while the handle is still valid, so subscribers
                // receive null.
                Sample = sample;
                // A published sample re-arms error handling, so a later bad status is handled
                // again.
                _errorHandled = false;
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
            finally
            {
                // Re-arms after errors and early returns too, unless every flag has been cleared.
                if (_samplingFlags != SamplingFlags.NoFlag)
                    _timer.Change(TimerPeriod, Timeout.Infinite);
            }
        }

        private bool HandleProbeStatus(FipConnectionStatus probeStatus)
        {
            bool displayMessage = false;

            // Reconnection and database errors disconnect and show a message; a lost probe
            // disconnects without a message; any other status changes nothing.
            switch (probeStatus)
            {
                case FipConnectionStatus.NeedsReconnection:
                    displayMessage = true;
                    break;

                case FipConnectionStatus.DatabaseConnectionError:
                case FipConnectionStatus.DistantDatabaseConnectionError:
                    displayMessage = true;
                    break;

                // Lost communication with the probe
                case FipConnectionStatus.ConnectionFailure:
                    break;

                default:
                    return false;
            }

            // Marked handled before disconnecting, so the following ticks skip this status.
            _errorHandled = true;
            _connectionService.Disconnect(DisconnectReason.Irresponsive);

            if (displayMessage)
            {
                _userMessageViewModel.SetMessage(probeStatus.Convert());
            }

            return true;
        }
    }
}
