/*
 * Carries one task's outcome between the thread that runs it and its callers. Run executes the
 * action once, stores any exception, and then signals completion. Completion sets a flag and an
 * event, then raises a Result or Cancelled change, marshaled to the UI thread when a synchronizer
 * is present. TaskResult<T> stores the function's return value for Result, which blocks until
 * completion.
 */
using System;
using System.Threading;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// Public class used to provide communication and cancellation between a running
    /// task and the caller.
    /// </summary>
    public class TaskResult : NotifierObject {

        public static string PropertyResult = "Result";
        public static string PropertyCancelled = "Cancelled";

        private volatile bool _cancelled;
        /// <summary>
        /// The AutoResetEvent releases only one waiter per Set, so Wait relies on this flag to let
        /// every waiter finish.
        /// </summary>
        private volatile bool _eventCompleted;

        protected Action ActionResult;
        private readonly AutoResetEvent _event;
        private readonly IUiThreadSynchronizer _synchronizer;

        internal TaskResult(Action actionResult)
            : this(actionResult, null) {
        }

        internal TaskResult(Action actionResult, IUiThreadSynchronizer synchronizer)
            : this(synchronizer) {
            ActionResult = actionResult;
        }

        protected TaskResult()
            : this(synchronizer: null) {
        }

        internal TaskResult(IUiThreadSynchronizer synchronizer) {
            _synchronizer = synchronizer;
            _event = new AutoResetEvent(false);
        }

        public override void Dispose() {
            base.Dispose();

            _event.Dispose();
        }

        public bool Cancelled {
            get { return _cancelled; }
        }

        public Exception Exception { get; set; }

        public void Wait() {
            while (!_eventCompleted) {
                // The 200 ms timeout makes waiters recheck the flag even when another waiter has
                // already consumed the signal.
                _event.WaitOne(200, false);
            }

            // Only cancellation throws here; a failed action returns normally, with the failure
            // left in Exception.
            if (_cancelled) {
                throw new InvalidOperationException("Task cancelled. Invalid result.");
            }
        }

        public void Cancel() {
            // Cancel does not stop a running action; it only marks the result and releases
            // waiters.
            _cancelled = true;
            SetEvent(PropertyCancelled);
        }

        public void Run() {
            try {
                ActionResult();
            }
            catch (Exception exc) {
                Exception = exc;
                Log.LogError(this, exc);
            }
            finally {
                // This runs in finally, so waiters are released even when the action throws.
                SetEvent(PropertyResult);
            }
        }

        private void SetEvent(string propertyChanged) {
            _eventCompleted = true;
            _event.Set();

            if (_synchronizer == null) {
                OnPropertyChanged(propertyChanged);
                return;
            }

            _synchronizer.RunOnUiThread(() => OnPropertyChanged(propertyChanged));
        }
    }

    /// <summary>
    /// Public class used to provide communication and cancellation between a running
    /// task and the caller.
    /// </summary>
    /// <Typeparam Name="T"></Typeparam>
    public class TaskResult<T> : TaskResult {

        private T _result;

        public TaskResult(Func<T> func)
            : this(func, null) {
        }

        internal TaskResult(Func<T> func, IUiThreadSynchronizer synchronizer)
            : base(synchronizer) {
            // If func throws, Complete is skipped and Result stays at default(T).
            ActionResult = () => Complete(func());
        }

        public virtual T Result {
            get {
                // Blocks the reading thread until the task completes or is cancelled.
                Wait();
                return _result;
            }
        }

        private void Complete(T result) {
            _result = result;
        }
    }
}
