/*
 * Sink that Log hands each entry to, already split into level, category, tag and message.
 */
namespace Ralsanex.Mvvm {
    public interface ILogWriter {
        void Write(LogLevel logLevel, string category, string tag, string message);
    }
}
