using System;

namespace Ralsanex.Mvvm {

    /// <summary>
    /// Synchronizer for UI threads
    /// </summary>
    public interface IUiThreadSynchronizer {
        /// <summary>
        /// TaskRunner routes every UI-thread decision through this.
        /// </summary>
        bool IsOnUiThread();

        void RunOnUiThread(Action action);

        void RunOnUiThreadAndSynchronize(Action action);
    }
}
