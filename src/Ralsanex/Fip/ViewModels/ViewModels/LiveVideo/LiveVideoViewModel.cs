/*
 * Starts the probe's live video when the current handle reports it running, then polls for frames
 * on a thread-pool loop and raises a notification for each new frame. It re-subscribes whenever
 * the connection's handle changes and reacts to the handle's running flag. Start, stop and dispose
 * share a lock on the probe controller, and the loop ends once the running flag is cleared.
 */
using System.ComponentModel;
using System.Threading;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.LiveVideo
{
    public class LiveVideoViewModel : BaseViewModel
    {
        public static string PropertyLiveVideoImage = "LiveVideoImage";

        private IRefreshableReference _liveVideoImage;
        /// <summary>
        /// Set and cleared under the lock; the update loop reads it to decide when to stop.
        /// </summary>
        private bool _liveVideoRunning;
        private FipHandle _handle;
        /// <summary>
        /// Guards against a second loop instance when a start is queued while one is already
        /// looping.
        /// </summary>
        private bool loopStarted;

        protected readonly ConnectionInfo ConnectionInfo;

        private readonly IProbeController _probeController;

        public LiveVideoViewModel(ConnectionInfo connectionInfo, IProbeController probeController, SampleSubject sampleSubject)
        {
            ConnectionInfo = connectionInfo;
            _probeController = probeController;

            RefreshHandle();
            ConnectionInfo.PropertyChanged += ConnectionInfoOnPropertyChanged;
        }

        public override void Dispose()
        {
            ConnectionInfo.PropertyChanged -= ConnectionInfoOnPropertyChanged;
            if (_handle != null)
            {
                _handle.PropertyChanged -= HandleOnPropertyChanged;
            }

            // Clearing the flag under the same lock used by RefreshLiveVideoState makes the update
            // loop exit on its next check.
            lock (_probeController)
            {
                _liveVideoRunning = false;
            }

            base.Dispose();
        }

        private void ConnectionInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
            {
                RefreshHandle();
            }
        }

        /// <summary>
        /// Unsubscribes from the old handle first, so events from a replaced handle no longer reach
        /// this object.
        /// </summary>
        private void RefreshHandle()
        {
            if (_handle != null)
            {
                _handle.PropertyChanged -= HandleOnPropertyChanged;
            }

            // The handle may come back null; the null checks here and in IsLiveVideoRunning cover
            // that case.
            ConnectionInfo.GetValidHandle(out _handle);
            RefreshLiveVideoState();

            if (_handle != null)
            {
                _handle.PropertyChanged += HandleOnPropertyChanged;
            }
        }

        private void HandleOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == FipHandle.PropertyLiveVideoRunning)
            {
                RefreshLiveVideoState();
            }
        }

        public IRefreshableReference LiveVideoImage
        {
            get { return _liveVideoImage; }
            private set
            {
                // Both branches store the value and notify, so every assignment, null included,
                // raises the change.
                if (value != null && _liveVideoImage != value)
                {
                    _liveVideoImage = value;
                    OnPropertyChanged(PropertyLiveVideoImage);
                }
                else
                {
                    _liveVideoImage = value;
                    OnPropertyChanged(PropertyLiveVideoImage);
                }
            }
        }

        private bool IsLiveVideoRunning()
        {
            return _handle != null && _handle.LiveVideoRunning;
        }

        public virtual void RefreshLiveVideoState()
        {
            lock (_probeController)
            {
                // A stopped or missing handle only clears the flag; the running loop notices and
                // exits on its own.
                if (!IsLiveVideoRunning())
                {
                    _liveVideoRunning = false;
                    return;
                }

                // Already running, so a second start and a second loop are avoided.
                if (_liveVideoRunning)
                    return;

                _probeController.StartLiveVideo();
                _liveVideoRunning = true;
            }

            // Queued outside the lock so the loop never runs while holding it.
            ThreadPool.QueueUserWorkItem(LiveVideoUpdateLoop);
        }

        private void LiveVideoUpdateLoop(object state)
        {
            if (loopStarted) return;

            loopStarted = true;
            try
            {
                while (_liveVideoRunning)
                {
                    if (LiveVideoImage == null)
                    {
                        // Fetches an image reference from the current handle; while none is
                        // available it retries every 200 ms.
                        LiveVideoImage = CmaxApi.Current.Fip.GetLiveImage(ConnectionInfo.FipHandle);
                        if (LiveVideoImage == null)
                        {
                            Thread.Sleep(200);
                            continue;
                        }
                    }

                    // Rechecked after a possibly slow fetch, so a stop requested meanwhile is
                    // honoured before refreshing.
                    if (!_liveVideoRunning)
                        break;

                    // Waits up to 500 ms for a frame, and raises a notification only when Refresh
                    // reports a new one.
                    if (LiveVideoImage.Refresh(500))
                    {
                        OnPropertyChanged(PropertyLiveVideoImage);
                    }
                }
            }
            finally
            {
                // The image is dropped on exit, so the next loop fetches a fresh reference for the
                // handle current then.
                LiveVideoImage = null;
                loopStarted = false;
            }
        }
    }
}
