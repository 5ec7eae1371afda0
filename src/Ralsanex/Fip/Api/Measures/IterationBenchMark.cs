using System;
using System.Diagnostics;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Measures
{
    /// <summary>
    /// Times a block that runs again and again, and logs its mean duration once every given number of runs.
    /// </summary>
    internal sealed class IterationBenchMark
    {
        private readonly string _name;
        private readonly int _iterations;
        private readonly object _syncRoot = new object();
        private TimeSpan _total;
        private int _count;

        public IterationBenchMark(string name, int iterations)
        {
            _name = name;
            // Values below 1 are raised to 1, so every run is then logged.
            _iterations = Math.Max(1, iterations);
        }

        /// <summary>
        /// Starts timing one run; the run ends when the returned object is disposed.
        /// </summary>
        public IDisposable Measure()
        {
            return new Iteration(this);
        }

        private void Add(TimeSpan elapsed)
        {
            // Runs may end on several threads; the lock keeps the total and the count in step.
            lock (_syncRoot)
            {
                _total += elapsed;
                if (++_count < _iterations)
                {
                    return;
                }

                // Runs of 10, 20 and 30 ms with 3 iterations log "20 ms per run over 3 runs",
                // after which both totals restart from zero.
                this.LogInfo($"{_name}: {_total.TotalMilliseconds / _count:0.###} ms per run over {_count} runs");
                _total = TimeSpan.Zero;
                _count = 0;
            }
        }

        private sealed class Iteration : IDisposable
        {
            private readonly IterationBenchMark _owner;
            /// <summary>
            /// Each run has its own stopwatch started at creation, so overlapping runs are timed
            /// separately.
            /// </summary>
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

            public Iteration(IterationBenchMark owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                _stopwatch.Stop();
                _owner.Add(_stopwatch.Elapsed);
            }
        }
    }
}
