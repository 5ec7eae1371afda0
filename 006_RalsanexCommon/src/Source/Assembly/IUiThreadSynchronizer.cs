/*
 * Contract for running actions on the UI thread and checking whether the caller is on it.
 */
using System;

namespace Ralsanex.Mvvm
{
    public interface IUiThreadSynchronizer
    {
        void RunOnUiThread(Action action);
        void RunOnUiThreadAndSynchronize(Action action);

        bool IsOnUiThread();
    }
}
