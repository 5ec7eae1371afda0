using System;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// Implemented by TaskRunner, whose constructor makes the newest instance TaskRunner.Current.
    /// </summary>
    public interface ITaskRunner {
        /// <summary>
        /// Schedules a Func for execution and returns a TaskResult that can be used
        /// to communicate status back to the caller. Default runs on a new thread.
        /// </summary>
        TaskResult Run(Action taskAction);

        /// <summary>
        /// Schedules a Func for execution and returns a TaskResult that can be used
        /// to communicate status back to the caller. Default runs on a new thread.
        /// </summary>
        TaskResult<T> Run<T>(Func<T> taskFunc);

        /// <summary>
        /// Runs action and synchronizes the TaskResult on the UI thread.
        /// For platforms that do not have a UI thread this is the same as Run.
        /// </summary>
        /// <param name="action">Action.</param>
        TaskResult RunAndSynchronize(Action taskAction);

        /// <summary>
        /// Runs action and synchronizes the TaskResult on the UI thread.
        /// For platforms that do not have a UI thread this is the same as Run.
        /// </summary>
        /// <param name="action">Action.</param>
        TaskResult<T> RunAndSynchronize<T>(Func<T> taskFunc);

        /// <summary>
        /// If on the UI thread runs the task and returns. If not on the UI thread
        /// runs the task on the task runner.
        /// </summary>
        TaskResult RunNotOnUiThread(Action taskAction);

        /// <summary>
        /// If on the UI thread runs the task and returns. If not on the UI thread
        /// runs the task on the task runner.
        /// </summary>
        TaskResult<T> RunNotOnUiThread<T>(Func<T> taskFunc);

        /// <summary>
        /// Runs the specified task on the specified thread and returns a TaskResult
        /// that can be used to communicate status back to the caller.
        /// </summary>
        void RunOnUiThread(Action taskAction);

        /// <summary>
        /// Runs the specified task on the specified thread and returns a TaskResult
        /// that can be used to communicate status back to the caller.
        /// If delay is true, the action will run on a separate task thread and then return
        /// to the UI, else the action is run on the UI thread immediately
        /// </summary>
        void RunOnUiThread(Action taskAction, bool delay);

        /// <summary>
        /// Runs the specified task on the specified thread and synchronizes the
        /// TaskResult on UI thread.
        /// For platforms that do not have a UI thread this is the same as Run.
        /// </summary>
        void RunOnUiThreadAndSynchronize(Action taskAction);

        /// <summary>
        /// Sleeps this instance if not on the UI thread.
        /// Primary function is to enable keep-alive report status to be
        /// shown while UI thread is waiting.
        /// </summary>
        /// <param name="milliseconds">Milliseconds time out.</param>
        void Sleep(int milliseconds);

        /// <summary>
        /// Starts a background thread with a given name.
        /// </summary>
        /// <returns>The background thread.</returns>
        /// <param name="name">Thread name.</param>
        /// <param name="threadAction">Thread action.</param>
        BackgroundThread StartBackgroundThread(string name, Action threadAction);
    }
}
