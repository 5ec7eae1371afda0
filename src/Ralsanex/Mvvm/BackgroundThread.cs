/*
 * Starts a named background thread as soon as it is constructed. Dispose waits up to two seconds
 * for that thread to finish and aborts it if it has not.
 */
using System;
using System.Threading;

namespace Ralsanex.Mvvm {
    public class BackgroundThread : NotifierObject {
        private readonly Thread _thread;
        private bool _disposed;

        public BackgroundThread(string name, Action threadAction) {
            _thread = new Thread(threadAction.Invoke) {IsBackground = true, Name = name};
            _thread.Start();
        }

        public override void Dispose() {
            if (!_disposed) {
                _disposed = true;
                // Joining from the thread itself would wait on its own completion, so that case
                // skips both the join and the abort.
                if (!IsCurrentThread() && !_thread.Join(2 * 1000)) {
                    _thread.Abort();
                }
            }

            base.Dispose();
        }

        public bool IsCurrentThread() {
            return Thread.CurrentThread.ManagedThreadId == _thread.ManagedThreadId;
        }
    }
}
