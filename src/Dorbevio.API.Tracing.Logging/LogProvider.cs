namespace Dorbevio.API.Tracing.Logging
{
    using System.Collections.Generic;
    using System.Linq;

    using System;

    using Dorbevio.API.Utilities.ServiceLocator;

    /// <summary>
    /// <see cref="ILog"/> instance provider for asynchronous logging
    /// </summary>
    public static class LogProvider
    {
        #region Constant members

        private static readonly object GetProviderLock;

        private static readonly Dictionary<string, ILog> Loggers;

        #endregion

        #region Constructor member

        static LogProvider()
        {
            // Both fields are assigned before the GetLoggerFor call below, which locks and fills
            // them from inside this constructor.
            GetProviderLock = new object();
            Loggers = new Dictionary<string, ILog>();

            // handel unhandled exceptions
            AppDomain.CurrentDomain.UnhandledException += HandelUnhandledExceptionEvent;

            GetLoggerFor(typeof (LogProvider)).WriteDebug("LogProvider initialized");
        }

        private static void HandelUnhandledExceptionEvent(object sender, UnhandledExceptionEventArgs e)
        {
            // The worker is shut down last, so that these entries and those queued before them are
            // written while the process still runs.
            GetLoggerFor(typeof(LogProvider)).WriteInfo("Unhandled exception occured. Handling before crash of application.");

            var ex = (Exception)e.ExceptionObject;
            GetLoggerFor(typeof(LogProvider)).WriteErrorException("Fatal Application Exception", ex);
            // Logs one entry per level of the InnerException chain, outermost first.
            HandleInnerException(ex);
            ShutdownLogProvider();
        }

        private static bool HandleInnerException(Exception ex)
        {
            if (ex.InnerException != null)
            {
                GetLoggerFor(typeof (LogProvider)).WriteErrorException(">> Inner Exception:", ex.InnerException);
                return HandleInnerException(ex.InnerException);
            }

            return false;
        }

        #endregion

        /// <summary>
        /// returns an instance of <see cref="ILog"/> for a given name of the logging instance
        /// </summary>
        /// <param name="nameOfLoggingInstance">name of the logging instance</param>
        /// <returns>Logger</returns>
        public static ILog GetLoggerFor(string nameOfLoggingInstance)
        {
            ILog result;

            // The lock makes check-and-add one step, so concurrent callers asking for a new name
            // get the same instance.
            lock (GetProviderLock)
            {
                if (!Loggers.ContainsKey(nameOfLoggingInstance))
                {
                    var logger = ServiceLocator.GetInstance<ILog>();
                    // Initialized with its name once, before it is cached.
                    logger.Initialize(nameOfLoggingInstance);

                    Loggers.Add(nameOfLoggingInstance, logger);
                }

                Loggers.TryGetValue(nameOfLoggingInstance, out result);
            }

            return result;
        }

        /// <summary>
        /// returns an instance of <see cref="ILog"/> for a given type of logging instance
        /// </summary>
        /// <param name="typeOfLoggingInstance">Type of logging instance parameter</param>
        /// <returns>Logger</returns>
        public static ILog GetLoggerFor(Type typeOfLoggingInstance)
        {
            // Uses the short type name, so this call, the name string and an instance of the type
            // all resolve to the same logger.
            return GetLoggerFor(typeOfLoggingInstance.Name);
        }

        /// <summary>
        /// returns an instance of <see cref="ILog"/> for a given object
        /// </summary>
        /// <param name="loggingInstance">Instance named object</param>
        /// <returns>Logger</returns>
        public static ILog GetLoggerFor(object loggingInstance)
        {
            return GetLoggerFor(loggingInstance.GetType().Name);
        }

        /// <summary>
        /// Get the logging file name of the logger
        /// </summary>
        /// <returns>file namer</returns>
        public static string GetLogFileName()
        {
            var filename = string.Empty;
            // Makes sure at least one logger exists, so FirstOrDefault finds an entry. Which
            // logger is first follows the dictionary's order.
            LogProvider.GetLoggerFor(typeof(LogProvider));
            try
            {
                lock (GetProviderLock)
                {
                    var logger = Loggers.FirstOrDefault();
                    filename = logger.Value.GetLogFileName();
                }
            }
            catch (Exception)
            {
                filename = string.Empty;
            }

            return filename;
        }

        #region Shutdown Log Provider

        /// <summary>
        /// Shutdown logging worker.
        /// Try to flush the remaining messages in the queue before the worker is aborted.
        /// </summary>
        /// <returns></returns>
        public static bool ShutdownLogProvider()
        {
            var worker = ServiceLocator.GetInstance<LogWorker>();

            bool didShutdown = worker.Shutdown(5);
            // Abort runs even when Shutdown returns false. The result only reports whether the
            // shutdown finished.
            worker.Abort();

            return didShutdown;
        }

        #endregion
    }
}
