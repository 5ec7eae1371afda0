// Stand-in for Xamarin.Forms (Device and the main loop it runs work on), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// The one main (UI) thread's queue of work. A host calls <see cref="Attach"/> on its main thread, then pumps with
    /// <see cref="RunPending"/> or <see cref="RunFor"/>. Work posted from the main thread runs at once; from another thread it waits
    /// for the pump. Until a thread attaches, posted work runs at once on the caller's thread.
    /// </summary>
    public static class MainLoop
    {
        private static readonly Queue<Action> Queue = new Queue<Action>();
        private static readonly AutoResetEvent Signal = new AutoResetEvent(false);
        private static int _mainThreadId;

        /// <summary>Raised when a piece of work throws; without a handler the exception goes out of the pump.</summary>
        public static event EventHandler<Exception> UnhandledException;

        public static bool IsAttached
        {
            get { return _mainThreadId != 0; }
        }

        public static bool IsMainThread
        {
            get { return _mainThreadId == 0 || _mainThreadId == Environment.CurrentManagedThreadId; }
        }

        /// <summary>Makes the calling thread the main thread, with a synchronization context that resumes awaits on the loop.</summary>
        public static void Attach()
        {
            _mainThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainLoopSynchronizationContext());
        }

        /// <summary>Runs the work now when on the main thread (or with no loop attached), else queues it for the pump.</summary>
        public static void Invoke(Action action)
        {
            if (IsMainThread)
            {
                Run(action);
            }
            else
            {
                Post(action);
            }
        }

        /// <summary>Queues work for the pump (runs it at once while no loop is attached).</summary>
        public static void Post(Action action)
        {
            if (!IsAttached)
            {
                action();
                return;
            }
            lock (Queue)
            {
                Queue.Enqueue(action);
            }
            Signal.Set();
        }

        /// <summary>Runs all queued work, including work queued meanwhile; returns how many pieces ran.</summary>
        public static int RunPending()
        {
            int count = 0;
            while (true)
            {
                Action next;
                lock (Queue)
                {
                    if (Queue.Count == 0)
                    {
                        return count;
                    }
                    next = Queue.Dequeue();
                }
                Run(next);
                count++;
            }
        }

        /// <summary>Pumps the queue for the given time, running work as it comes.</summary>
        public static void RunFor(TimeSpan duration)
        {
            DateTime end = DateTime.UtcNow + duration;
            RunPending();
            while (true)
            {
                TimeSpan left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    break;
                }
                Signal.WaitOne(left);
                RunPending();
            }
        }

        /// <summary>Pumps until the task ends or the time runs out; true when the task ended.</summary>
        public static bool RunUntil(Task task, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            RunPending();
            while (!task.IsCompleted && DateTime.UtcNow < end)
            {
                Signal.WaitOne(TimeSpan.FromMilliseconds(20));
                RunPending();
            }
            return task.IsCompleted;
        }

        public static int PendingCount
        {
            get
            {
                lock (Queue)
                {
                    return Queue.Count;
                }
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (UnhandledException != null)
            {
                UnhandledException(null, e);
            }
        }

        private sealed class MainLoopSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainLoop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainLoop.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";
        public const string macOS = "macOS";
        public const string GTK = "GTK";
        public const string Tizen = "Tizen";
        public const string WPF = "WPF";

        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        public static bool IsInvokeRequired
        {
            get { return !MainLoop.IsMainThread; }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            MainLoop.Invoke(action);
        }

        /// <summary>Calls the callback on the main loop every interval while it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            int running = 0;
            timer = new Timer(state =>
            {
                if (Interlocked.Exchange(ref running, 1) == 1)
                {
                    return;
                }
                MainLoop.Invoke(() =>
                {
                    bool again = false;
                    try
                    {
                        again = callback();
                    }
                    finally
                    {
                        if (!again)
                        {
                            lock (Timers)
                            {
                                Timers.Remove(timer);
                            }
                            timer.Dispose();
                        }
                        Interlocked.Exchange(ref running, 0);
                    }
                });
            }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (Timers)
            {
                Timers.Add(timer);
            }
            timer.Change(interval, interval);
        }

        private static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            return GetNamedSize(size, targetElementType, false);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }
    }
}
