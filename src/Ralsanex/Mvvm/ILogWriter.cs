/*
 * Severity levels and a writer that records messages by level, category and tag.
 */
namespace Ralsanex.Mvvm
{
    public enum LogLevel
    {
        Debug = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        Fatal = 4,

        /// <summary>
        /// Sits above every other level.
        /// </summary>
        Disabled = int.MaxValue
    }

    public interface ILogWriter
    {
        void Write(LogLevel logLevel, string category, string tag, string message);
    }
}
