namespace Ralsanex.Mvvm {
    /// <summary>
    /// Public enumeration of log levels.
    /// </summary>
    public enum LogLevel {
        /// <summary>
        /// Order matters: DebugLogWriter drops levels that compare below its minimum.
        /// </summary>
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
