/*
 * Contract for running work on background threads or the UI thread, returning task results.
 */
using System;

namespace Ralsanex.Mvvm
{
    public interface ITaskRunner
    {
        bool IsOnUiThread();
        void Sleep(int milliseconds);

        /// <summary>
        /// Each run form comes in two overloads: one returns TaskResult, the other
        /// TaskResult&lt;T&gt; for a function.
        /// </summary>
        TaskResult Run(Action taskAction);
        TaskResult<T> Run<T>(Func<T> taskFunc);

        TaskResult RunAndSynchronize(Action taskAction);
        TaskResult<T> RunAndSynchronize<T>(Func<T> taskFunc);

        TaskResult RunNotOnUiThread(Action taskAction);
        TaskResult<T> RunNotOnUiThread<T>(Func<T> taskFunc);

        void RunOnUiThread(Action taskAction);
        /// <summary>
        /// Takes a flag selecting delayed execution.
        /// </summary>
        void RunOnUiThread(Action taskAction, bool delay);
        void RunOnUiThreadAndSynchronize(Action taskAction);

        /// <summary>
        /// Starts a named thread running the given action.
        /// </summary>
        BackgroundThread StartBackgroundThread(string name, Action threadAction);
    }
}
