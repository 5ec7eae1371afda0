/*
 * Static logging front end. It picks a category for each entry, takes the tag from a type name or
 * a string, and passes the entry to one ILogWriter. Until Initialize sets a writer, every entry is
 * dropped without error. BindCategory maps a type both by the type itself and by its simple Name.
 * The object, Type and tag overloads look up the category, and types with no binding fall back to
 * DefaultCategory. Extension methods let any object log under its own runtime type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics.Contracts;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// Logging component.
    /// </summary>
    public static class Log {
        /// <summary>
        /// Null until Initialize; every path ends in a null-conditional call on it.
        /// </summary>
        private static ILogWriter Writer;
        private static string DefaultCategory;

        private static readonly Dictionary<Type, string> _typesDict = new Dictionary<Type, string>();
        /// <summary>
        /// Keyed by Type.Name, so the tag overloads resolve a category from a plain string. Two
        /// types with the same simple name share the last category bound.
        /// </summary>
        private static readonly Dictionary<string, string> _tagsDict = new Dictionary<string, string>();

        /// <summary>
        /// Initializes the logging system. Events that occur prior to this initialization
        /// will not be traced. This may be called only a single time.
        /// </summary>
        /// <param name="logWriter"></param>
        public static void Initialize(ILogWriter logWriter, string defaultCategory) {
            if (Writer != null) {
                // This runs before the writer is replaced, so the warning goes through the
                // previous writer, tagged with the new writer's type name.
                LogWarning(logWriter, "A log writer already existed. This may be ok under certain circumstances (e.g. Android process reuse).");
            }

            Writer = logWriter;
            DefaultCategory = defaultCategory;
        }

        public static void BindCategory(Type type, string category) {
            // A duplicate Type throws, but a duplicate simple name in _tagsDict is silently
            // overwritten.
            if (_typesDict.ContainsKey(type)) {
                throw new Exception("Type already registered in logger");
            }

            _typesDict[type] = category;
            _tagsDict[type.Name] = category;
        }

        /// <summary>
        /// Extension method to format exceptions in a logging friendly way.
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static string LogFormat(this Exception exception)
        {
            // Exception.ToString includes the type, message, stack trace and any inner exceptions.
            return exception.ToString();
        }

        public static void Write(object obj, LogLevel logLevel, string message)
        {
            // The lookup uses the runtime type, so a subclass of a bound type gets DefaultCategory
            // unless it is bound itself.
            var type = obj.GetType();
            if (!_typesDict.TryGetValue(type, out var category))
            {
                category = DefaultCategory;
            }

            Write(logLevel, category, type.Name, message);
        }

        public static void Write(Type type, LogLevel logLevel, string message)
        {
            if (!_typesDict.TryGetValue(type, out var category))
            {
                category = DefaultCategory;
            }

            Write(logLevel, category, type.Name, message);
        }

        private static void Write(LogLevel logLevel, string tag, string message)
        {
            // For example, after BindCategory(typeof(Foo), "Net"), the call Debug("Foo", "x") logs
            // with category "Net" and tag "Foo".
            if (!_tagsDict.TryGetValue(tag, out var category))
            {
                category = DefaultCategory;
            }

            Write(logLevel, category, tag, message);
        }

        private static void Write(object obj, LogLevel logLevel, params string[] messages)
        {
            // Parts are joined with no separator, so LogInfo(this, "count=", "3") logs "count=3".
            Write(obj, logLevel, string.Concat(messages));
        }

        public static void Write(LogLevel logLevel, string category, string tag, string message)
        {
            Writer?.Write(logLevel, category, tag, message);
        }

        public static void Debug(object obj, string message) {
            Write(obj, LogLevel.Debug, message);
        }
        public static void Info(object obj, string message) {
            Write(obj, LogLevel.Info, message);
        }
        public static void Warning(object obj, string message) {
            Write(obj, LogLevel.Warning, message);
        }
        public static void Error(object obj, string message) {
            Write(obj, LogLevel.Error, message);
        }
        public static void Fatal(object obj, string message) {
            Write(obj, LogLevel.Fatal, message);
        }

        /// <summary>
        /// These overloads take category and tag directly and skip both dictionaries.
        /// </summary>
        public static void Debug(string category, string tag, string message) {
            Writer?.Write(LogLevel.Debug, category, tag, message);
        }
        public static void Info(string category, string tag, string message) {
            Writer?.Write(LogLevel.Info, category, tag, message);
        }
        public static void Warning(string category, string tag, string message) {
            Writer?.Write(LogLevel.Warning, category, tag, message);
        }
        public static void Error(string category, string tag, string message) {
            Writer?.Write(LogLevel.Error, category, tag, message);
        }
        public static void Fatal(string category, string tag, string message) {
            Writer?.Write(LogLevel.Fatal, category, tag, message);
        }

        /// <summary>
        /// A string first argument selects this tag overload over the object overload, so the
        /// string is used as a tag, not as an object.
        /// </summary>
        public static void Debug(string tag, string message) {
            Write(LogLevel.Debug, tag, message);
        }

        public static void Info(string tag, string message) {
            Write(LogLevel.Info, tag, message);
        }

        public static void Warning(string tag, string message) {
            Write(LogLevel.Warning, tag, message);
        }

        public static void Error(string tag, string message) {
            Write(LogLevel.Error, tag, message);
        }

        public static void Fatal(string tag, string message) {
            Write(LogLevel.Fatal, tag, message);
        }

        public static void LogDebug(this object obj, string message)
        {
            Write(obj, LogLevel.Debug, message);
        }

        public static void LogInfo(this object obj, string message)
        {
            Write(obj, LogLevel.Info, message);
        }

        public static void LogWarning(this object obj, string message)
        {
            Write(obj, LogLevel.Warning, message);
        }

        public static void LogError(this object obj, string message)
        {
            Write(obj, LogLevel.Error, message);
        }

        public static void LogFatal(this object obj, string message)
        {
            Write(obj, LogLevel.Fatal, message);
        }

        public static void LogDebug(this object obj, params string[] messages)
        {
            Write(obj, LogLevel.Debug, messages);
        }

        public static void LogInfo(this object obj, params string[] messages)
        {
            Write(obj, LogLevel.Info, messages);
        }

        public static void LogWarning(this object obj, params string[] messages)
        {
            Write(obj, LogLevel.Warning, messages);
        }

        public static void LogError(this object obj, params string[] messages)
        {
            Write(obj, LogLevel.Error, messages);
        }

        public static void LogFatal(this object obj, params string[] messages)
        {
            Write(obj, LogLevel.Fatal, messages);
        }

        /// <summary>
        /// String messages passed to LogException are logged at Error level.
        /// </summary>
        public static void LogException(this object obj, params string[] messages)
        {
            Write(obj, LogLevel.Error, messages);
        }

        public static void LogDebug(this object obj, Exception exception)
        {
            Write(obj, LogLevel.Debug, LogFormat(exception));
        }

        public static void LogException(this object obj, Exception exception)
        {
            Write(obj, LogLevel.Error, LogFormat(exception));
        }

        public static void LogInfo(this object obj, Exception exception)
        {
            Write(obj, LogLevel.Info, LogFormat(exception));
        }

        public static void LogWarning(this object obj, Exception exception)
        {
            Write(obj, LogLevel.Warning, LogFormat(exception));
        }

        public static void LogError(this object obj, Exception exception)
        {
            Write(obj, LogLevel.Error, LogFormat(exception));
        }

        public static void LogFatal(this object obj, Exception exception)
        {
            Write(obj, LogLevel.Fatal, LogFormat(exception));
        }
    }
}
