namespace Dorbevio.API.Tracing.Logging
{
    using System.Diagnostics;
    using System;

    /// <summary>
    ///     DiagnosticsCoach for performance measurement
    /// </summary>
    public static class DiagnosticsCoach
    {
        /// <summary>
        /// Provides simple performance measure capabilities
        /// </summary>
        /// <param name="a">Action to measure</param>
        /// <param name="nameOfAction">(optional) Name for this action. E.g. logging scopes</param>
        public static void CoachAction(Action a, string nameOfAction = null)
        {
            // Without a name, the delegate's method name is used, e.g. Job9Method. An exception
            // from a() propagates, so nothing is timed or logged.
            nameOfAction = nameOfAction == null ? a.Method.Name : nameOfAction;
            Stopwatch stopwatch = new Stopwatch();

            stopwatch.Start();

            a();

            stopwatch.Stop();

            var logger = LogProvider.GetLoggerFor(typeof (DiagnosticsCoach));
            logger.WriteInfo("Diagnostics Coach took time for method {0} => Time Elapsed {1}", nameOfAction, stopwatch.Elapsed);
            stopwatch.Reset();
        }
    }
}
