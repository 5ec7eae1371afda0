using System;
using System.Diagnostics;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Measures
{
    /// <summary>
    /// Times the block of a using statement and logs how long it took.
    /// </summary>
    internal sealed class BenchMark : IDisposable
    {
        /// <summary>
        /// Chooses how Format writes the elapsed time.
        /// </summary>
        public enum TimeUnit
        {
            /// <summary>The elapsed time as it is (hours, minutes, seconds and fractions).</summary>
            None,
            Milliseconds,
            Seconds
        }

        private readonly string _name;
        private readonly TimeUnit _timeUnit;
        private readonly Stopwatch _stopwatch;

        public BenchMark(string name, TimeUnit timeUnit = TimeUnit.Milliseconds)
        {
            _name = name;
            _timeUnit = timeUnit;
            // Timing starts at construction, so the measured span runs from the using statement to
            // Dispose.
            _stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            this.LogInfo($"{_name}: {Format(_stopwatch.Elapsed, _timeUnit)}");
        }

        internal static string Format(TimeSpan elapsed, TimeUnit timeUnit)
        {
            switch (timeUnit)
            {
                case TimeUnit.Milliseconds:
                    // Up to three decimals, with trailing zeros dropped: 1234.5678 ms prints as
                    // "1234.568 ms" and 2 ms prints as "2 ms".
                    return $"{elapsed.TotalMilliseconds:0.###} ms";
                case TimeUnit.Seconds:
                    return $"{elapsed.TotalSeconds:0.###} s";
                default:
                    return elapsed.ToString();
            }
        }
    }
}
