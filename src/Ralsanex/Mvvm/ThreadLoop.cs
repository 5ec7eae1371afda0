using System.Threading;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// A loop that runs on a background thread while <see cref="Running"/> is true: every period it calls
    /// <see cref="OnLockedLoop"/> under the loop lock, until it is stopped or the loop asks to stop; then it calls
    /// <see cref="OnExitLoop"/>.
    /// </summary>
    public abstract class ThreadLoop : NotifierObject {
        public static string PropertyRunning = "Running";

        private readonly int _periodMilliseconds;
        private readonly object _loopLock = new object();
        private readonly AutoResetEvent _wakeUp = new AutoResetEvent(false);
        private volatile bool _running;
        private int _loopId;

        protected ThreadLoop(int periodMilliseconds) {
            _periodMilliseconds = periodMilliseconds;
        }

        /// <summary>
        /// Starts the loop (true) or asks it to stop (false).
        /// </summary>
        public bool Running {
            get { return _running; }
            set {
                if (value == _running) {
                    return;
                }

                _running = value;
                if (value) {
                    // Each start gets a new id, so a thread left from an earlier start (stopped
                    // and restarted within one period) sees an id other than its own, such as 1
                    // against 2, and leaves without calling OnExitLoop.
                    var loopId = Interlocked.Increment(ref _loopId);
                    var thread = new Thread(() => Loop(loopId)) {IsBackground = true, Name = GetType().Name};
                    thread.Start();
                }
                else {
                    // Wakes the thread from its wait so the stop is seen at once rather than after
                    // the rest of the period.
                    _wakeUp.Set();
                }

                OnPropertyChanged(PropertyRunning);
            }
        }

        /// <summary>
        /// One turn of the loop, called under the loop lock. Set <paramref name="continueLoop"/> to false to stop the loop.
        /// </summary>
        protected virtual void OnLockedLoop(ref bool continueLoop) {
        }

        /// <summary>
        /// Called on the loop thread when the loop ends.
        /// </summary>
        protected virtual void OnExitLoop() {
        }

        private bool IsCurrentLoop(int loopId) {
            return _running && loopId == Volatile.Read(ref _loopId);
        }

        private void Loop(int loopId) {
            var continueLoop = true;
            while (continueLoop) {
                lock (_loopLock) {
                    if (!IsCurrentLoop(loopId)) {
                        break;
                    }

                    try {
                        OnLockedLoop(ref continueLoop);
                    }
                    catch (System.Exception ex) {
                        // A throwing turn is logged and the loop goes on; continueLoop keeps
                        // whatever value it had when the turn threw.
                        Log.LogException(this, ex);
                    }
                }

                if (continueLoop) {
                    _wakeUp.WaitOne(_periodMilliseconds);
                }
            }

            lock (_loopLock) {
                // A loop replaced by a newer start must not clear Running or call OnExitLoop for
                // that newer start.
                if (loopId != Volatile.Read(ref _loopId)) {
                    return;
                }

                // This runs only when the loop stopped itself, since a stop from the setter has
                // already cleared Running and raised the change. The notification comes on the
                // loop thread, under the lock.
                if (_running) {
                    _running = false;
                    OnPropertyChanged(PropertyRunning);
                }

                OnExitLoop();
            }
        }
    }
}
