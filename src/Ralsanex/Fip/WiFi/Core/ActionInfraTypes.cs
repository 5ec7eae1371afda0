/*
 * Carries the outcome of an action. Each state method marks it completed and sets at most one of
 * Cancelled or InError, so the last call decides the final state. It also holds the completion
 * handler given at construction.
 */
namespace Ralsanex.Fip.WiFi.Core
{
    class ActionParamsBase
    {
        public IActionCompleteHandler OnCompleteHandler { get; internal set; }

        public bool Cancelled { get; private set; }
        public bool InError { get; private set; }
        public bool Completed { get; private set; }

        public ActionParamsBase(IActionCompleteHandler onCompleteHandler)
        {
            OnCompleteHandler = onCompleteHandler;
        }

        internal virtual void Cancel()
        {
            Cancelled = true;
            InError = false;
            Completed = true;
        }

        internal virtual void SetInError()
        {
            Cancelled = false;
            InError = true;
            Completed = true;
        }

        internal virtual void Complete()
        {
            Cancelled = false;
            InError = false;
            Completed = true;
        }
    }
}
