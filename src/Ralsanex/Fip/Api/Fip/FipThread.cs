/*
 * Runs queued delegates one at a time, oldest first, on a single background thread named after a
 * serial number. Callers add work through Enqueue, which returns at once, or EnqueueWait, which
 * blocks until the item has run or been cancelled. Calls made from the worker thread itself run
 * inline. Callers and the worker share the list and its lock, and a manual reset event wakes the
 * worker when work arrives. Dispose stops the loop, cancels pending items so blocked callers
 * return, then disposes the thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip
{
    internal class FipThread : IFipThread
    {
        private readonly BackgroundThread _thread;
        private readonly object _listLock = new object();
        private readonly List<FipThreadAction> _actionsList = new List<FipThreadAction>();
        /// <summary>
        /// The worker resets this only while holding the lock and after finding the list empty, so
        /// a Set from a later Add cannot be lost.
        /// </summary>
        private ManualResetEvent _hasToWork = new ManualResetEvent(false);
        private volatile bool _working;
        private bool _disposed;

        public FipThread(string serialNumber)
        {
            _thread = TaskRunner.Current.StartBackgroundThread(string.Format("Fip-{0}", serialNumber), threadProc);
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            // Clearing _working and setting the event lets an idle worker wake, see the flag false
            // and leave its loop; an action already running finishes first.
            _disposed = true;
            _working = false;
            _hasToWork.Set();
            releaseAllPendingThreads();
            _thread.Dispose();
        }

        private void releaseAllPendingThreads()
        {
            lock (_listLock)
            {
                foreach (var fipThreadAction in _actionsList)
                {
                    fipThreadAction.Cancel();
                }
            }
        }

        private void threadProc()
        {
            _working = true;

            while (_working)
            {
                FipThreadAction action = null;

                lock (_listLock)
                {
                    if (_actionsList.Count > 0)
                    {
                        action = _actionsList[0];
                        _actionsList.RemoveAt(0);
                    }
                    else
                        _hasToWork.Reset();
                }

                // The action runs outside the lock so other threads can keep enqueuing while it
                // executes.
                if (action != null)
                    action.Execute();
                else
                    _hasToWork.WaitOne();
            }
        }

        private void AddActionToList(FipThreadAction action)
        {
            lock (_listLock)
            {
                // An item either goes into the list or is cancelled here, so a blocked EnqueueWait
                // caller is released rather than left waiting on a stopped worker.
                if (_disposed)
                {
                    action.Cancel();
                    return;
                }

                _actionsList.Add(action);
                _hasToWork.Set();
            }
        }

        public void Enqueue(Action action)
        {
            // Running inline on the worker avoids a deadlock when an action calls EnqueueWait,
            // which would otherwise wait on its own queue.
            if (_thread.IsCurrentThread())
            {
                action();
            }
            else
                AddActionToList(new FipThreadAction(action));
        }

        public void EnqueueWait(Action action)
        {
            if (_thread.IsCurrentThread())
                action();
            else
            {
                using (var waitEvent = new AutoResetEvent(false))
                {
                    AddActionToList(new FipThreadAction(action, waitEvent));
                    waitEvent.WaitOne();
                }
            }
        }

        public TValue EnqueueWait<TValue>(Func<TValue> func)
        {
            if (_thread.IsCurrentThread())
            {
                return func();
            }
            else
            {
                // If the item is cancelled before it runs, or func throws, value keeps
                // default(TValue) and that is returned; the exception is only logged.
                TValue value = default(TValue);
                using (var waitEvent = new AutoResetEvent(false))
                {
                    AddActionToList(new FipThreadAction(delegate { value = func(); }, waitEvent));
                    waitEvent.WaitOne();
                    return value;
                }
            }
        }

        private enum ActionState
        {
            NotPerformed,
            Success,
            Error,
        }

        /// <summary>
        /// Wraps one delegate with an optional completion event; Execute and Cancel both end in
        /// SetCompletion, so a waiter is signalled either way.
        /// </summary>
        private class FipThreadAction
        {
            private Action _action;
            private AutoResetEvent _completionEvent;

            public FipThreadAction(Action action)
            {
                _action = action;
                SubmitTime = DateTime.Now;
            }

            public FipThreadAction(Action action, AutoResetEvent completionEvent)
                : this(action)
            {
                _completionEvent = completionEvent;
            }

            public Exception Exception { get; private set; }
            public ActionState State { get; private set; }
            public DateTime SubmitTime { get; private set; }
            public DateTime ExecuteTime { get; private set; }

            public void Execute()
            {
                try
                {
                    ExecuteTime = DateTime.Now;
                    _action();
                    State = ActionState.Success;
                }
                catch (Exception ex)
                {
                    Exception = ex;
                    State = ActionState.Error;
                    Log.LogException(this, ex);
                }

                SetCompletion();
            }

            private void SetCompletion()
            {
                // Clearing the delegate and the event makes a second completion a no-op and frees
                // captured state.
                _action = null;

                if (_completionEvent != null)
                {
                    _completionEvent.Set();
                    _completionEvent = null;
                }
            }

            public void Cancel()
            {
                SetCompletion();
            }
        }
    }
}
