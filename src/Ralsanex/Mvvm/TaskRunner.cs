using System;
using System.Threading;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// Public API to interface with tasks. This isolates a derived class from
    /// interacting with lower-level threading constructs that may require a specific
    /// run context. This allows specific run contexts to be created to work on any platform.
    ///
    /// With the exception of RunOnUiThread, tasks continue to run when apps are put into a background
    /// state (for platforms that support this).
    ///
    /// Note: Tasks share a common thread pool. Although they can execute in parallel, they
    /// may not always be on unique threads. It is assumed tasks are short snippets of code otherwise
    /// a separate, dedicated thread should be used.
    /// </summary>
    public abstract class TaskRunner : ITaskRunner {
        /// <summary>
        /// The most recently constructed runner; RaiseCanExecuteChanged and KillApplication read
        /// it.
        /// </summary>
        public static ITaskRunner Current { get; private set; }

        internal IUiThreadSynchronizer UiSynchronizer { get; private set; }

        internal TaskRunner(IUiThreadSynchronizer uiSynchronizer) {
            UiSynchronizer = uiSynchronizer;
            Current = this;
        }

        public TaskResult Run(Action taskAction) {
            var task = new TaskResult(taskAction);
            return Run(task);
        }

        public TaskResult<T> Run<T>(Func<T> taskFunc) {
            var task = new TaskResult<T>(taskFunc);
            return Run(task);
        }

        public TaskResult RunAndSynchronize(Action taskAction) {
            var task = new TaskResult(taskAction, UiSynchronizer);
            return Run(task);
        }

        public TaskResult<T> RunAndSynchronize<T>(Func<T> taskFunc) {
            var task = new TaskResult<T>(taskFunc, UiSynchronizer);
            return Run(task);
        }

        public TaskResult RunNotOnUiThread(Action taskAction) {
            // From the UI thread the action is queued; elsewhere it runs inline and returns
            // already completed.
            return IsOnUiThread() ? Run(taskAction) : SafeTaskRun(taskAction);
        }

        public TaskResult<T> RunNotOnUiThread<T>(Func<T> taskFunc) {
            return IsOnUiThread() ? Run(taskFunc) : SafeTaskRun(taskFunc);
        }

        public void RunOnUiThread(Action taskAction) {
            // Only this inline path catches exceptions; the other branch leaves them to
            // UiSynchronizer.
            if (IsOnUiThread()) {
                try {
                    taskAction();
                }
                catch (Exception exc) {
                    Log.LogError(this, exc);
                }
                return;
            }

            UiSynchronizer.RunOnUiThread(taskAction);
        }

        public void RunOnUiThread(Action taskAction, bool delay)
        {
            if (delay) {
                // Queued through Run so the caller returns before the UI hop.
                Run(() => { RunOnUiThread(taskAction); });
            }
            else {
                RunOnUiThread(taskAction);
            }
        }

        public void RunOnUiThreadAndSynchronize(Action taskAction)
        {
            if (IsOnUiThread())
            {
                // Already on the UI thread, so it runs inline with exceptions logged.
                RunOnUiThread(taskAction);
            }
            else {
                UiSynchronizer.RunOnUiThreadAndSynchronize(taskAction);
            }
        }

        public BackgroundThread StartBackgroundThread(string name, Action threadAction) {
            return new BackgroundThread(name, threadAction);
        }

        public abstract void Sleep(int milliseconds);

        protected TaskResult SafeTaskRun(Action taskAction) {
            var task = new TaskResult(taskAction);
            return SafeRun(task);
        }

        protected TaskResult<T> SafeTaskRun<T>(Func<T> taskFunc) {
            var task = new TaskResult<T>(taskFunc);
            return SafeRun(task);
        }

        /// <summary>
        /// Runs on the caller's thread; TaskResult.Run catches action exceptions, so this does not
        /// throw them.
        /// </summary>
        protected T SafeRun<T>(T taskResult) where T : TaskResult {
            taskResult.Run();
            return taskResult;
        }

        /// <summary>
        /// Implementations must eventually call taskResult.Run, or Wait blocks forever.
        /// </summary>
        protected abstract T Run<T>(T taskResult) where T : TaskResult;

        public bool IsOnUiThread() {
            return UiSynchronizer.IsOnUiThread();
        }
    }

    public class TaskRunnerThreadPool : TaskRunner {
        public TaskRunnerThreadPool(IUiThreadSynchronizer uiSynchronizer)
            : base(uiSynchronizer) {
        }

        public override void Sleep(int milliseconds) {
            // The UI thread is never blocked; there the call returns at once.
            if (!UiSynchronizer.IsOnUiThread()) {
                Thread.Sleep(milliseconds);
            }
        }

        protected override T Run<T>(T taskResult)
        {
            // Returns immediately; the result completes when the pool thread runs it.
            ThreadPool.QueueUserWorkItem(t => SafeRun(taskResult));
            return taskResult;
        }

        /// <summary>
        /// Constructing the runner also sets TaskRunner.Current.
        /// </summary>
        public static TaskRunnerThreadPool Create(IUiThreadSynchronizer uiSynchronizer) {
            return new TaskRunnerThreadPool(uiSynchronizer);
        }
    }
}
