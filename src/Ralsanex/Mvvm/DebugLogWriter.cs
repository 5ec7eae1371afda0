using System;
using System.Diagnostics;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// Log writer that writes log output to the Debug trace.
    /// </summary>
    public class DebugLogWriter : ILogWriter {
        private readonly LogLevel minimumLogLevel;


        /// <summary>
        /// Constructs a new debug log writer with the provided log level.
        /// Any messages logged at a level less than minimumLogLevel will be
        /// ignored.
        /// </summary>
        /// <param name="minimumLogLevel"></param>
        public DebugLogWriter(LogLevel minimumLogLevel) {
            this.minimumLogLevel = minimumLogLevel;
        }

        public void Write(LogLevel logLevel, string category, string tag,
                                string message) {
            // Relies on LogLevel order: with minimum Warning, Debug and Info are dropped.
            if (logLevel < minimumLogLevel) {
                return;
            }

            // Space-separated, for example "134502.123 Info Net Client connected".
            Trace.WriteLine(string.Join(" ",
                DateTime.Now.ToString("HHmmss.fff"),
                logLevel,
                category,
                tag,
                message));
        }
    }
}
