namespace LoggingExample
{
    using System;
    using Dorbevio.API.Tracing.Logging;

    /// <summary>
    /// A host application that logs through LogProvider, configured by its App.config.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Writes one record of each kind, prints the log file name and shuts the logging down.
        /// </summary>
        public static void Main()
        {
            ILog logger = LogProvider.GetLoggerFor(typeof(Program));

            logger.WriteInfo("Example started with {0} and {1}", 42, "arguments");
            logger.WriteDebugArray("Debug array", "first", "second");
            logger.WriteEyeCatchingDebug("Look here", "eye-catching content");
            logger.WriteErrorException("Example exception", new InvalidOperationException("outer", new ArgumentException("inner")));

            Console.WriteLine("Log file: " + LogProvider.GetLogFileName());
            Console.WriteLine("Shutdown: " + LogProvider.ShutdownLogProvider());
        }
    }
}
