/*
 * Runs actions on the Xamarin.Forms main thread, either queued or blocking the caller until the
 * action has run.
 */
using System;
using System.Threading;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.Droid
{
    /// <summary>
    /// Runs actions on the Forms main thread.
    /// </summary>
    class FormsUiThreadSynchronizer : IUiThreadSynchronizer
    {
        public bool IsOnUiThread()
        {
            return !Device.IsInvokeRequired;
        }

        public void RunOnUiThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        public void RunOnUiThreadAndSynchronize(Action action)
        {
            // Runs the action inline when already on the UI thread, because waiting there for a
            // queued action would deadlock.
            if (IsOnUiThread())
            {
                action();
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        // Set in finally so the waiting thread wakes even when the action throws;
                        // the exception does not reach the waiting caller.
                        done.Set();
                    }
                });
                done.Wait();
            }
        }
    }
}
