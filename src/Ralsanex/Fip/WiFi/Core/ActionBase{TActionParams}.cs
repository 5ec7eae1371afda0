/*
 * Adds a parameters object to ActionBase and routes both completion and cancellation to one typed
 * callback that receives those parameters, after their final state is set.
 */
using System;

namespace Ralsanex.Fip.WiFi.Core
{
    abstract class ActionBase<TActionParams> : ActionBase
        where TActionParams : ActionParamsBase
    {
        #region Fields

        Action<TActionParams> _onComplete;

        #endregion

        #region Properties

        public TActionParams Params { get; internal set; }

        #endregion

        #region Methods - Overrides

        public virtual void Reset(TActionParams parameters, Action<TActionParams> onComplete)
        {
            Params = parameters;
            _onComplete = onComplete;
            // Passes this class's handlers as the base callbacks, so the typed callback fires on
            // either outcome.
            base.Reset(OnCompleteOverride, OnCancelOverride);
        }

        #endregion

        void OnCompleteOverride()
        {
            // Parameters already put in a final state, such as in error, keep it instead of being
            // overwritten with plain completion.
            if (!Params.Completed)
            {
                Params.Complete();
            }

            if (_onComplete != null)
            {
                _onComplete(Params);
            }
        }

        void OnCancelOverride()
        {
            Params.Cancel();
            if (_onComplete != null)
            {
                _onComplete(Params);
            }
        }
    }
}
