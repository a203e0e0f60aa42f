/*
 * Tests of the logging library. Each test gets a logger from LogProvider or GlobalLogger, or
 * builds a Log, writes records, and then looks them up in the MemoryAppender on log4net's root.
 * Records that the worker hands over later are found by polling with Received. Appended events
 * stay in the appender across tests, so each test uses its own logger names and matches by logger
 * name plus a text fragment. Jobs that end the worker or the process run Program in a child
 * process through RunHost, and the test then reads the log file that the child printed.
 */
namespace Dorbevio.API.Tracing.Logging.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Repository.Hierarchy;
    using Xunit;

    /// <summary>
    /// The jobs of the library, through LogProvider, ServiceLocator, LogHelper, LogWorker and log4net,
    /// configured from the tests' App.config. One class, so that no test reconfigures log4net beside another.
    /// </summary>
    public class LoggingTests
    {
        [Fact]
        public void GetLoggerForGivesOneInitializedInstancePerName()
        {
            ILog byType = LogProvider.GetLoggerFor(typeof(LoggingTests));

            // A string name, the Type and an instance of that type all resolve to the same cached
            // logger, while a different name gives a different one.
            Assert.Same(byType, LogProvider.GetLoggerFor("LoggingTests"));
            Assert.Same(byType, LogProvider.GetLoggerFor(this));
            Assert.NotSame(byType, LogProvider.GetLoggerFor("Job1Other"));

            byType.WriteInfoObject("job 1");
            Received("LoggingTests", "job 1");
        }

        [Fact]
        public void WritesAreQueuedToLog4NetAtTheirLevelWithTheCallersPrefix()
        {
            ILog logger = LogProvider.GetLoggerFor("Job2");
            ILog newLineLogger = LogProvider.GetLoggerFor("Job2NewLine");

            // StackFrame(0, true) gives the line of this statement, and +1 is the WriteInfo call
            // below. The [Ln:] prefix must therefore report the caller's line. Adding a line
            // between the two statements breaks the assertion.
            int line = new StackFrame(0, true).GetFileLineNumber() + 1;
            logger.WriteInfo("info {0} {1} {2} {3}", 1, 2, 3, 4);
            logger.WriteDebug("debug {0}", "one");
            logger.WriteError("error {0} {1}", "one", "two");
            newLineLogger.NewLine();

            LoggingEvent info = Received("Job2", "info 1 2 3 4");
            Assert.Equal(Level.Info, info.Level);
            // Expects a prefix such as "2024-01-31 12:00:00,123 [Job2] [Ln:109][TID:7]: ". The
            // thread id may be followed by text in parentheses.
            Assert.Matches(
                @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d,\d{3} \[Job2\] \[Ln:" + line + @"\]\[TID:"
                    + Environment.CurrentManagedThreadId + @"(\(.*\))?\]: info 1 2 3 4$",
                info.RenderedMessage);
            Assert.Equal(Level.Debug, Received("Job2", "debug one").Level);
            Assert.Equal(Level.Error, Received("Job2", "error one two").Level);
            // NewLine writes a record whose message is only the prefix.
            Assert.EndsWith("]: ", Received("Job2NewLine", "]: ").RenderedMessage);
        }

        [Fact]
        public void MalformedFormatFallsBackToTheFieldsThatHaveArguments()
        {
            ILog logger = LogProvider.GetLoggerFor("Format");

            // Each format ends in a stray "{", so string.Format fails and the fallback is used.
            logger.WriteInfo("one {0} {", "a");
            logger.WriteInfo("two {0}+{1}+{2} {", "a", "b");
            logger.WriteInfo("many {0}+{1}+{2}+{3}+{4} {", "a", "b", "c", "d");

            Assert.EndsWith(": one a {", Received("Format", "one ").RenderedMessage);
            // With two arguments, only {0} and {1} are filled ("a+b"). {2} and the stray "{" stay
            // as literal text.
            Assert.EndsWith(": two a+b+{2} {", Received("Format", "two ").RenderedMessage);
            Assert.EndsWith(": many a+b+c+d+{4} {", Received("Format", "many ").RenderedMessage);
        }

        [Fact]
        public void ArrayRecordsExpandACollectionAndNoteNullOrEmpty()
        {
            ILog logger = LogProvider.GetLoggerFor("Array");
            string nl = Environment.NewLine;

            logger.WriteInfoArray("list", new List<string> { "a", "b" });
            logger.WriteDebugArray("none", null);
            logger.WriteErrorArray("empty");

            // Each element goes on its own line after the title. A null collection and an empty
            // params list each get a ">DevMsg:" note instead of elements.
            Assert.EndsWith(": list" + nl + "a" + nl + "b", Received("Array", "list").RenderedMessage);
            Assert.EndsWith(": none" + nl + ">DevMsg: Array is null<", Received("Array", "none").RenderedMessage);
            Assert.Equal(Level.Error, Received("Array", "empty" + nl + ">DevMsg: Array is empty<").Level);
        }

        [Fact]
        public void EyeCatchingDebugIsAFramedDebugBlock()
        {
            ILog logger = LogProvider.GetLoggerFor("Job3");

            logger.WriteEyeCatchingDebug("Title3", "content with title");
            logger.WriteEyeCatchingDebug("content alone");

            // A titled block opens with its title in an "EC DEBUG" banner. Without a title,
            // EyeCatchingDebugLine stands in its place. The content is indented by a tab.
            LoggingEvent titled = Received("Job3", "======== EC DEBUG : Title3 ");
            Assert.Equal(Level.Debug, titled.Level);
            Assert.Contains("\tcontent with title", titled.RenderedMessage);
            Assert.Contains("\tcontent alone", Received("Job3", "EC DEBUG : EyeCatchingDebugLine").RenderedMessage);
        }

        [Fact]
        public void ExceptionBlockListsEachInnerException()
        {
            ILog logger = LogProvider.GetLoggerFor("Job4");
            var e = new InvalidOperationException("outer", new ArgumentException("middle", new FormatException("inmost")));

            // Both argument orders are checked. The three-deep chain must list every inner
            // exception, down to the FormatException.
            logger.WriteErrorException("Job4Title", e);
            logger.WriteErrorException(e, "Job4Caller");

            LoggingEvent titled = Received("Job4", "Job4Title");
            Assert.Equal(Level.Error, titled.Level);
            Assert.Matches(
                "(?s)Type:\t\tSystem.InvalidOperationException.*Message:\touter.*Inner Exception:"
                    + ".*Message:\tmiddle.*Inner Exception:.*Type:\t\tSystem.FormatException.*Message:\tinmost",
                titled.RenderedMessage);
            Assert.Contains("Message:\tinmost", Received("Job4", "Job4Caller").RenderedMessage);
        }

        [Fact]
        public void LogAssemblyInfosWritesOneInfoRecord()
        {
            LogProvider.GetLoggerFor("Job5").LogAssemblyInfos();

            // These values come from the library assembly's attributes as built. The location
            // check assumes the tests run from the output directory.
            LoggingEvent infos = Received("Job5", "Assembly Title: Dorbevio.API.Tracing.Logging");
            Assert.Equal(Level.Info, infos.Level);
            Assert.Contains("Company: Dorbevio.API.Tracing.Logging", infos.RenderedMessage);
            Assert.Contains("File Version: 1.0.0.0", infos.RenderedMessage);
            Assert.Contains("File Location: " + Directory.GetCurrentDirectory(), infos.RenderedMessage);
        }

        [Fact]
        public void GetLogFileNameIsTheRootFileAppendersFile()
        {
            // The file name carries this process's id, so every test run writes to its own file.
            Assert.Equal(
                Path.Combine(AppContext.BaseDirectory, "logs", "tests-" + Environment.ProcessId + ".log"),
                LogProvider.GetLogFileName());
        }

        [Fact]
        public void ShutdownWritesTheQueueBeforeTheProcessEnds()
        {
            // The host prints the log file name first and the shutdown result second. The record
            // with i = 999 is the last of 1000 padded records, so finding it shows that shutdown
            // waited for the queue to drain.
            string[] output = RunHost("shutdown");

            Assert.Equal("True", output[1]);
            Assert.Contains("before the shutdown 999", File.ReadAllText(output[0]));
        }

        [Fact]
        public void UnhandledExceptionIsLoggedBeforeTheProcessEnds()
        {
            string log = File.ReadAllText(RunHost("crash")[0]);

            Assert.Contains("before the crash 999", log);
            // The unhandled exception must be written as a fatal block, with its inner exception
            // marked.
            Assert.Matches("(?s)Fatal Application Exception.*Message:\tboom.*>> Inner Exception:.*Message:\troot cause", log);
        }

        [Fact]
        public void CoachActionRunsTheActionAndLogsItsTime()
        {
            bool ran = false;

            // A lambda is logged under the name passed in, and a method group under its method
            // name. Both are logged by the "DiagnosticsCoach" logger.
            DiagnosticsCoach.CoachAction(() => ran = true, "Job9Action");
            DiagnosticsCoach.CoachAction(Job9Method);

            Assert.True(ran);
            Received("DiagnosticsCoach", "Diagnostics Coach took time for method Job9Action => Time Elapsed 00:");
            Received("DiagnosticsCoach", "for method Job9Method => Time Elapsed ");
        }

        [Fact]
        public void GlobalLoggerCachesOneInstancePerName()
        {
            ILog byName = GlobalLogger.GetInstanceFor("Job10");

            Assert.Same(byName, GlobalLogger.GetInstanceForName("Job10"));
            Assert.Same(byName, GlobalLogger.GetInstanceForException("Job10"));
            // An instance and its Type map to the same logger.
            Assert.Same(GlobalLogger.GetInstanceFor(this), GlobalLogger.GetInstanceFor(typeof(LoggingTests)));

            GlobalLogger.GetInstance().WriteInfoObject("job 10");
            // The parameterless GetInstance logs under "GLOBAL".
            Received("GLOBAL", "job 10");
        }

        [Fact]
        public void LogWritesSynchronously()
        {
            // Log writes synchronously, so the events are read directly, without polling, and in
            // the order written.
            var log = new Log("Job11");

            int line = new StackFrame(0, true).GetFileLineNumber() + 1;
            log.WriteLogLine("job 11 info");
            log.WriteErrorException(new InvalidOperationException("legacy"));
            // The cast makes params an array holding one null element, which prints as "null". A
            // null array would instead print the ">DevMsg: Array is null<" note.
            log.WriteLogArray("one null", (object)null);

            LoggingEvent[] events = Memory().GetEvents().Where(e => e.LoggerName == "Job11").ToArray();
            Assert.Equal(Level.Info, events[0].Level);
            // This prefix has no timestamp or logger name, only "[Ln:n TID:id]".
            Assert.Equal("[Ln:" + line + " TID:" + Environment.CurrentManagedThreadId + "] job 11 info", events[0].RenderedMessage);
            Assert.Equal(Level.Error, events[1].Level);
            Assert.Contains("LogWritesSynchronously", events[1].RenderedMessage);
            Assert.Contains("Message:\tlegacy", events[1].RenderedMessage);
            Assert.EndsWith("one null" + Environment.NewLine + "null", events[2].RenderedMessage);
        }

        private static void Job9Method()
        {
        }

        /// <summary>
        /// The root's memory appender; log4net is configured anew with each new logger.
        /// </summary>
        private static MemoryAppender Memory()
        {
            // Single throws if the root has no memory appender or more than one. The appender is
            // looked up on every call, because reconfiguration replaces it.
            return ((Hierarchy)log4net.LogManager.GetRepository()).Root.Appenders.OfType<MemoryAppender>().Single();
        }

        /// <summary>
        /// Waits a bounded time for the worker to hand log4net a record of the logger that holds the text.
        /// </summary>
        private static LoggingEvent Received(string loggerName, string text)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 20 ms for up to 10 seconds. The first event whose message contains the
            // text is returned, so an older matching record from the same logger would also
            // satisfy it.
            while (watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                LoggingEvent found = Memory().GetEvents()
                    .FirstOrDefault(e => e.LoggerName == loggerName && e.RenderedMessage.Contains(text));
                if (found != null)
                {
                    return found;
                }

                Thread.Sleep(20);
            }

            // Throwing XunitException reports the timeout as a test failure that names the logger
            // and the text.
            throw new Xunit.Sdk.XunitException("log4net received no record of " + loggerName + " with: " + text);
        }

        /// <summary>
        /// Runs Program in a child process (ending its worker or the process must not touch this one's)
        /// and returns the lines that it printed.
        /// </summary>
        private static string[] RunHost(string mode)
        {
            // "dotnet" runs the test assembly itself, whose entry point is the Program in this
            // namespace, with the mode as its only argument.
            var start = new ProcessStartInfo("dotnet")
            {
                ArgumentList = { typeof(Program).Assembly.Location, mode },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            using (Process host = Process.Start(start))
            {
                // The child is given up to 60 seconds before its output is read. Empty lines are
                // dropped, so the indices match the lines the child printed.
                Assert.True(host.WaitForExit(60000), "host did not end");
                return host.StandardOutput.ReadToEnd().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
