/*
 * Base for one-shot actions that end in a completion or cancellation callback. Process runs the
 * subclass's DoProcess, logs any exception instead of throwing it, marks the action processed and
 * then fires the complete callback. Cancel runs DoCancel, marks the action cancelled and fires the
 * cancel callback. The Processed and Cancelled flags keep the two paths from both reporting, and
 * Reset clears them so the same instance can be reused.
 */
using System;
using Ralsanex.Mvvm;
namespace Ralsanex.Fip.WiFi.Core
{
    abstract class ActionBase : IAction
    {
        #region Fields

        Action _onComplete;
        Action _onCancel;

        #endregion

        #region Properties

        public bool Processed { get; private set; }

        public bool Cancelled { get; private set; }

        #endregion

        #region Constructor

        protected ActionBase()
        {
            Processed = false;
            Cancelled = false;
        }

        #endregion

        #region Methods - Virtual

        public virtual void Reset()
        {
            Processed = false;
            Cancelled = false;
        }

        public virtual void Reset(Action onComplete, Action onCancel)
        {
            // Reset() is virtual, so subclass overrides that clear their own results also run
            // here.
            Reset();
            _onComplete = onComplete;
            _onCancel = onCancel;
        }

        #endregion

        #region Methods - Public
        public void Process()
        {
            // A cancelled action does no work and fires no callback until Reset clears the flag.
            if (Cancelled)
            {
                return; // protect from Task Queue Cancel
            }

            try
            {
                DoProcess();
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }

            Processed = true;

            // Cancel may have run while DoProcess was busy; then only the cancel callback fires.
            if (!Cancelled && _onComplete != null)
            {
                _onComplete();
            }
        }

        public void Cancel()
        {
            // Once Process has finished, Cancel does nothing and fires no callback.
            if (Processed)
            {
                return; // protect from Process and Cancel race condition
            }

            try
            {
                DoCancel();
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }

            Cancelled = true;

            if (_onCancel != null)
            {
                _onCancel();
            }
        }
        #endregion

        #region Methods - Protected

        protected virtual void DoProcess()
        { }

        protected virtual void DoCancel()
        { }

        #endregion
    }
}
