/*
 * Defines the base for per-probe sampling loops. UpdateProbe pulls pending control changes from
 * the handle and passes each changed setting to an abstract setter that subclasses send to the
 * probe. It also tracks a pending auto-focus reset, which runs only on a pass with no pending
 * changes.
 */
using Ralsanex.Fip.Api.Fip.Probe;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using System;

namespace Ralsanex.Fip.Api.Fip
{
    /// <summary>
    /// Base class for all sampling loops.
    /// A sampling loop is a repetitive background task created for each probe,
    /// used to perform sampling and image retrieval.
    /// </summary>
    internal abstract class SamplingLoop : IDisposable
    {
        protected readonly FipHandle _fipHandle;
        protected readonly IFipThread _fipThread;
        /// <summary>
        /// Set by ScheduleAutoFocusReset or by a magnification change, and cleared after the reset
        /// has been sent.
        /// </summary>
        private volatile bool _autoFocusResetRequest;

        internal abstract void Start();
        internal abstract void Stop();

        protected abstract void SetConnector(ConnectorType connector);
        protected abstract void SetMagnification(Magnification magnification);
        protected abstract void SetAutoBrightness(bool autoBrightness);
        protected abstract void SetBrightness(int brightness);
        protected abstract void SetAutoCenter(bool autoCenter);
        protected abstract void SetAutoFocus(bool autoFocus);
        protected abstract void SetCladdingSize(int claddingSize);
        protected abstract void SetAutoCapture(bool autoCapture);
        protected abstract void ResetAutoFocus();
        protected abstract void SetTip(Tip tip);

        protected SamplingLoop(FipHandle handle, IFipThread fipThread)
        {
            _fipHandle = handle;
            _fipThread = fipThread;
        }

        public virtual void Dispose()
        {
            Stop();
        }

        internal void ApplyInitialValues()
        {
            UpdateProbe();
        }

        internal void ScheduleAutoFocusReset()
        {
            _autoFocusResetRequest = true;
        }

        /// <summary>
        /// Setters run in a fixed order, with connector and magnification before the others and tip
        /// last. A pending auto-focus reset is sent only when GetChanges returns null, so it waits
        /// until a pass has nothing else to apply.
        /// </summary>
        protected void UpdateProbe()
        {
            var changes = _fipHandle.Controls.GetChanges();
            if (changes != null)
            {
                if (changes.IsDirty(FipControls.DirtyFlags.Connector))
                {
                    SetConnector(changes.Connector);
                }

                if (changes.IsDirty(FipControls.DirtyFlags.Magnification))
                {
                    SetMagnification(changes.Magnification);
                    // With auto focus on, the reset request is recomputed on each magnification
                    // change: for a three-capture connector only Polarity sets it, otherwise only
                    // MicroscopePos1 does, and any other magnification clears a pending request.
                    if (changes.AutoFocus)
                    {
                        if (changes.Connector.IsThreeCapture())
                        {
                            _autoFocusResetRequest = changes.Magnification == Magnification.Polarity;
                        }
                        else
                        {
                            _autoFocusResetRequest = changes.Magnification == Magnification.MicroscopePos1;
                        }
                    }
                }

                if (changes.IsDirty(FipControls.DirtyFlags.AutoBrightness))
                {
                    SetAutoBrightness(changes.AutoBrightness);
                }

                if (changes.IsDirty(FipControls.DirtyFlags.Brightness))
                {
                    SetBrightness(changes.Brightness);
                }

                if (changes.IsDirty(FipControls.DirtyFlags.AutoCenter))
                {
                    SetAutoCenter(changes.AutoCenter);
                }

                if (changes.IsDirty(FipControls.DirtyFlags.AutoCapture))
                {
                    SetAutoCapture(changes.AutoCapture);
                }

                if (changes.IsDirty(FipControls.DirtyFlags.CladdingSize))
                {
                    SetCladdingSize(changes.CladdingSize);
                }

                if (changes.IsDirty(FipControls.DirtyFlags.AutoFocus))
                {
                    SetAutoFocus(changes.AutoFocus);
                }

                if (changes.IsDirty(FipControls.DirtyFlags.Tip))
                {
                    SetTip(changes.Tip);
                }
            }
            else if (_autoFocusResetRequest)
            {
                ResetAutoFocus();
                _autoFocusResetRequest = false;
            }
        }
    }
}
