// Stand-in for the maker's logging library (Welbetor.IA.iPCS.ChronusENG.Log), which cannot be had:
// the members the add-on calls, writing each log line to standard error.
namespace Welbetor.IA.iPCS.ChronusENG.Log
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Logger of one object or name.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="format">Message or format.</param>
        /// <param name="args">Format arguments.</param>
        void Debug(string format, params object[] args);

        /// <summary>
        /// Logs an information message.
        /// </summary>
        /// <param name="format">Message or format.</param>
        /// <param name="args">Format arguments.</param>
        void Info(string format, params object[] args);

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="format">Message or format.</param>
        /// <param name="args">Format arguments.</param>
        void Warn(string format, params object[] args);

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="format">Message or format.</param>
        /// <param name="args">Format arguments.</param>
        void Error(string format, params object[] args);

        /// <summary>
        /// Logs an information message with an exception.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="exception">Exception.</param>
        void Info(string message, Exception exception);

        /// <summary>
        /// Logs a warning message with an exception.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="exception">Exception.</param>
        void Warn(string message, Exception exception);

        /// <summary>
        /// Logs an error message with an exception.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="exception">Exception.</param>
        void Error(string message, Exception exception);
    }

    /// <summary>
    /// Hands out loggers.
    /// </summary>
    public class LoggerManager
    {
        /// <summary>
        /// The only instance.
        /// </summary>
        public static readonly LoggerManager Instance = new LoggerManager();

        /// <summary>
        /// Gets the logger named after the type of an object.
        /// </summary>
        /// <param name="owner">Object that logs.</param>
        /// <returns>Logger.</returns>
        public ILogger GetLoggerByObject(object owner)
        {
            return this.GetLogger(owner.GetType().FullName);
        }

        /// <summary>
        /// Gets the logger of a name.
        /// </summary>
        /// <param name="name">Logger name.</param>
        /// <returns>Logger.</returns>
        public ILogger GetLogger(string name)
        {
            return new StandardErrorLogger(name);
        }

        /// <summary>
        /// Logger writing to standard error: time, level, logger name, text, exception.
        /// </summary>
        private class StandardErrorLogger : ILogger
        {
            private readonly string name;

            public StandardErrorLogger(string name)
            {
                this.name = name;
            }

            public void Debug(string format, params object[] args)
            {
                this.Write("DEBUG", format, args, null);
            }

            public void Info(string format, params object[] args)
            {
                this.Write("INFO", format, args, null);
            }

            public void Warn(string format, params object[] args)
            {
                this.Write("WARN", format, args, null);
            }

            public void Error(string format, params object[] args)
            {
                this.Write("ERROR", format, args, null);
            }

            public void Info(string message, Exception exception)
            {
                this.Write("INFO", message, null, exception);
            }

            public void Warn(string message, Exception exception)
            {
                this.Write("WARN", message, null, exception);
            }

            public void Error(string message, Exception exception)
            {
                this.Write("ERROR", message, null, exception);
            }

            private void Write(string level, string format, object[] args, Exception exception)
            {
                string text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
                Console.Error.WriteLine(
                    "{0} {1} {2} {3}{4}",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                    level,
                    this.name,
                    text,
                    exception == null ? string.Empty : Environment.NewLine + exception);
            }
        }
    }

    /// <summary>
    /// Logs the start and the end of a method call, with its result.
    /// </summary>
    public class MethodLogger : IDisposable
    {
        private readonly ILogger logger;

        private readonly string method;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodLogger"/> class and logs the start.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="method">Method name.</param>
        public MethodLogger(ILogger logger, string method)
            : this(logger, string.Empty, method)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodLogger"/> class and logs the start.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="arguments">Arguments of the call.</param>
        /// <param name="method">Method name.</param>
        public MethodLogger(ILogger logger, string arguments, string method)
        {
            this.logger = logger;
            this.method = method;
            this.logger.Info("Start {0}({1})", method, arguments);
        }

        /// <summary>
        /// Gets or sets the result that the end line shows.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Logs the end.
        /// </summary>
        public void Dispose()
        {
            this.logger.Info("End {0} Result={1}", this.method, this.Result);
        }
    }
}
