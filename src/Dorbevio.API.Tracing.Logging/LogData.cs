namespace Dorbevio.API.Tracing.Logging
{
    /// <summary>
    /// LogData object for queueing purpose into <see cref="LogWorker"/>
    /// </summary>
    public class LogData
    {
        /// <summary>
        /// Log4Net ILog interface
        /// </summary>
        public log4net.ILog Log { get; set; }

        /// <summary>
        /// Text line to log
        /// </summary>
        public string Line { get; set; }

        /// <summary>
        /// Logging level.
        /// </summary>
        public LogLevel LogLevel { get; set; }
    }
}
