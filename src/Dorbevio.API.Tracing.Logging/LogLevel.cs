namespace Dorbevio.API.Tracing.Logging
{
    /// <summary>
    /// Log levels.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Declaration order is not severity order: Debug follows Info.
        /// </summary>
        Info,

        Debug,

        Error,
        
        Fatal
    }
}
