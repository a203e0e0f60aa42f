namespace Dorbevio.API.Tracing.Logging.Tests
{
    using System;

    /// <summary>
    /// Host that the tests run as a child process for the jobs that end the shared worker or the process:
    /// prints the log file name, writes records, then crashes ("crash") or shuts the logging down.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the given mode.
        /// </summary>
        /// <param name="args">"crash" or "shutdown".</param>
        public static void Main(string[] args)
        {
            ILog logger = LogProvider.GetLoggerFor(typeof(Program));
            // Printed before any record so the parent can find the file even after a crash.
            Console.WriteLine(LogProvider.GetLogFileName());

            // long records, so that the queue still holds some when the process would end
            string pad = new string('x', 10000);
            for (int i = 0; i < 1000; i++)
            {
                logger.WriteInfo("before the {0} {1} {2}", args[0], i, pad);
            }

            // Any other argument, not only "shutdown", takes the shutdown path.
            if (args[0] == "crash")
            {
                // Left unhandled so the process dies with records still queued; the inner
                // exception gives the crash a nested cause.
                throw new InvalidOperationException("boom", new ArgumentException("root cause"));
            }

            Console.WriteLine(LogProvider.ShutdownLogProvider());
        }
    }
}
