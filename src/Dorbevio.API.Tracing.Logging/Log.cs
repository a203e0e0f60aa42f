namespace Dorbevio.API.Tracing.Logging
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using log4net;
    using log4net.Config;
    using Dorbevio.API.Base.Annotations;

    /// <summary>
    /// Provides fast and customized log capabilities.
    /// </summary>
    [Obsolete("Use LogProvider class for asynchronous logging instead")]
    public class Log
    {
        /// <summary>
        /// Identifier for categorizing log as error log.
        /// <br/>
        /// standard identifier is <b>Err</b>
        /// </summary>
        protected const string Error = "Err";

        /// <summary>
        /// Identifier for categorizing log as debug log.
        /// <br/>
        /// standard identifier is <b>Dbg</b>
        /// </summary>
        [UsedImplicitly]
        protected const string Debug = "Dbg";

        /// <summary>
        /// Identifier for categorizing log as informal log.
        /// <br/>
        /// standard identifier is <b>Log</b>
        /// </summary>
        protected const string Info = "Log";

        /// <summary>
        /// Instances counter.
        /// We're not doing any disposing of the log object so there is a memory limit for log objects per runtime (int32) ^^.
        /// </summary>
        protected static int instanceCounter = 0;

        /// <summary>
        /// Name of the logging instance which could be written as identification for the log writings if the Logging Collorection is shared by multiple logs
        /// </summary>
        protected string loggingInstance;

        /// <summary>
        /// When this log was initialized
        /// </summary>
        protected DateTime loggingStartTime;

        /// <summary>
        /// Reference to original log4net Log object
        /// </summary>
        protected log4net.ILog log;

        /// <summary>
        /// Obsolete: Should not be used. LogProvider will provide Logger for different loggingTypes
        /// <br/>
        /// Constructor of the Log object. Each Log object will be configured according to the Log4Net configuration
        /// </summary>
        public Log(string loggingInstance)
        {
            // Set before Configure so that configuration referring to the pid property sees the
            // value as appenders are built.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            // Runs on every construction, so each new Log re-reads the XML configuration for the
            // whole process.
            XmlConfigurator.Configure();

            // A thread context property, so only entries written on the constructing thread carry
            // this time. Invariant culture keeps the text the same on every machine.
            ThreadContext.Properties["logdate"] = DateTime.Now.ToString(CultureInfo.InvariantCulture);

            log = LogManager.GetLogger(loggingInstance);
            // Static and shared by all instances. It is incremented without a lock and never
            // decremented.
            instanceCounter++;

            this.loggingInstance = loggingInstance;
            this.loggingStartTime = DateTime.Now;
        }

        /// <summary>
        /// Obsolete: Should not be used. LogProvider will provide Logger for different loggingTypes
        /// </summary>
        /// <param name="typeOfLoggingInstance"></param>
        public Log(Type typeOfLoggingInstance) : this(typeOfLoggingInstance.Name)
        {
        }

        /// <summary>
        /// Obsolete: Should not be used. LogProvider will provide Logger for different loggingTypes
        /// </summary>
        /// <param name="loggingInstance"></param>
        public Log(object loggingInstance) : this(loggingInstance.GetType().Name)
        {
        }

        /// <summary>
        /// Shuts down the logging repository
        /// </summary>
        public void Close()
        {
            // Shuts down the whole repository, so every logger in it stops, not just this
            // instance.
            log.Logger.Repository.Shutdown();
        }

        /// <summary>
        /// Simply appends another new logging line
        /// </summary>
        public void NewLine()
        {
            try
            {
                // Writes the empty text directly, without the "[Ln:.. TID:..]" prefix the other
                // writes add.
                LogInfo(string.Empty);
            }
            catch (Exception)
            {
                WriteGlobalDebug("newLine");
            }
        }

        /// <summary>
        /// Logs information
        /// </summary>
        /// <param name="obj">Object to log as line</param>
        public void WriteLogLine(object obj)
        {
            var result = obj != null ? obj.ToString() : "null";
            int line;

            try
            {
                // Frame 1 is the method that called this one. GetFileLineNumber gives 0 when no
                // file information is available; -1 marks only a failure to read the frame.
                var stackFrame = new StackFrame(1, true);
                line = stackFrame.GetFileLineNumber();
            }
            catch (Exception)
            {
                line = -1;
            }

            try
            {
                // includeArray is false, so the entry is the prefix and the text on one line.
                var output = ConstructGenericLogText(Info, result, line, null, false, false);
                LogInfo(output);
            }
            catch (Exception)
            {
                // Any failure while building or writing the entry is caught here, so logging never
                // throws into the caller.
                WriteGlobalDebug(result);
            }
        }

        /// <summary>
        /// Logs information
        /// </summary>
        /// <param name="title">Title of the log entry</param>
        /// <param name="someLines">Lines to log</param>
        public void WriteLogArray(string title, params object[] someLines)
        {
            int line;
            try
            {
                var stackFrame = new StackFrame(1, true);
                line = stackFrame.GetFileLineNumber();
            }
            catch (Exception)
            {
                line = -1;
            }

            try
            {
                // The title follows the prefix, then each array element goes on its own line.
                var output = ConstructGenericLogText(Info, title, line, someLines, false, true);
                LogInfo(output);
            }
            catch (Exception)
            {
                WriteGlobalDebug(title, someLines);
            }
        }

        /// <summary>
        /// Logs debug information
        /// </summary>
        /// <param name="obj">Object to log as line</param>
        public void WriteDebugLine(object obj)
        {
            var result = obj != null ? obj.ToString() : "null";
            int line;

            try
            {
                var stackFrame = new StackFrame(1, true);
                line = stackFrame.GetFileLineNumber();
            }
            catch (Exception)
            {
                line = -1;
            }

            try
            {
                var output = ConstructGenericLogText(Info, result, line, null, false, false);
                LogDebug(output);
            }
            catch (Exception)
            {
                WriteGlobalDebug(result);
            }
        }

        /// <summary>
        /// Logs debug information
        /// </summary>
        /// <param name="title">Title of the log entry</param>
        /// <param name="someLines">Lines to log</param>
        public void WriteDebugArray(string title, params object[] someLines)
        {
            int line;
            try
            {
                var stackFrame = new StackFrame(1, true);
                line = stackFrame.GetFileLineNumber();
            }
            catch (Exception)
            {
                line = -1;
            }
            try
            {
                var output = ConstructGenericLogText(Info, title, line, someLines, false, true);
                LogDebug(output);
            }
            catch (Exception)
            {
                WriteGlobalDebug(title, someLines);
            }
        }

        /// <summary>
        /// Logs debug information
        /// </summary>
        /// <param name="content">Line to log</param>
        public void WriteEyeCatchingDebugLine(string content)
        {
            int line;
            try
            {
                var stackFrame = new StackFrame(1, true);
                line = stackFrame.GetFileLineNumber();
            }
            catch (Exception)
            {
                line = -1;
            }
            try
            {
                // A null title becomes the default "EyeCatchingDebugLine" header.
                var output = ConstructEyeCatchingOutput(null, line, content);
                LogDebug(output);
            }
            catch (Exception)
            {
                WriteGlobalDebug(content);
            }
        }

        /// <summary>
        /// Logs debug information
        /// </summary>
        /// <param name="title">Title of the log entry</param>
        /// <param name="content">Line to log</param>
        public void WriteEyeCatchingDebugLine(string title, string content)
        {
            int line;
            try
            {
                var stackFrame = new StackFrame(1, true);
                line = stackFrame.GetFileLineNumber();
            }
            catch (Exception)
            {
                line = -1;
            }
            try
            {
                var output = ConstructEyeCatchingOutput(title, line, content);
                LogDebug(output);
            }
            catch (Exception)
            {
                WriteGlobalDebug(title + ": " + content);
            }
        }

        /// <summary>
        /// Logs error information
        /// </summary>
        /// <param name="obj">Object to log as line</param>
        public void WriteErrorLine(object obj)
        {
            var result = obj != null ? obj.ToString() : "null";
            int line;
            try
            {
                var stackFrame = new StackFrame(1, true);
                line = stackFrame.GetFileLineNumber();
            }
            catch (Exception)
            {
                line = -1;
            }
            try
            {
                // Highlighted: the entry is framed by rows of x and shows the thread's Name rather
                // than its id.
                var output = ConstructGenericLogText(Error, result, line, null, true, false);
                LogError(output);
            }
            catch (Exception)
            {
                WriteGlobalDebug(result);
            }
        }

        /// <summary>
        /// Logs information
        /// </summary>
        /// <param name="title">Title of the log entry</param>
        /// <param name="someLines">Lines to log</param>
        public void WriteErrorArray(string title, params object[] someLines)
        {
            int line;
            try
            {
                var stackFrame = new StackFrame(1, true);
                line = stackFrame.GetFileLineNumber();
            }
            catch (Exception)
            {
                line = -1;
            }
            try
            {
                var output = ConstructGenericLogText(Error, title, line, someLines, true, true);
                LogError(output);
            }
            catch (Exception)
            {
                WriteGlobalDebug(title, someLines);
            }
        }

        /// <summary>
        /// Logs Exception
        /// </summary>
        /// <param name="title">Title of the log entry</param>
        /// <param name="e">Exception to log</param>
        public void WriteErrorException(string title, Exception e)
        {
            // The outer try also covers building the text, so an exception thrown by e.ToString()
            // or the properties below is caught.
            try 
            {
                int line;
                try
                {
                    var stackFrame = new StackFrame(1, true);
                    line = stackFrame.GetFileLineNumber();
                }
                catch (Exception)
                {
                    line = -1;
                }

                string output = ConstructExceptionOutput(title, line, e);
                LogError(output);
            }
            catch (Exception ex)
            {
                WriteGlobalDebug(title, ex);
            }
        }

        /// <summary>
        /// Logs Exception
        /// </summary>
        /// <param name="e">Exception to log</param>
        public void WriteErrorException(Exception e)
        {
            // Stays "Error" when the caller's method name cannot be read.
            var title = "Error";
            try
            {
                int line = -1;
                StackFrame stackFrame;
                try
                {
                    stackFrame = new StackFrame(1, true);
                    line = stackFrame.GetFileLineNumber();
                }
                catch (Exception)
                {
                }

                try
                {
                    // StackTrace(1) skips this method, so frame 0 is the caller, and its method
                    // name becomes the title.
                    title = new StackTrace(1).GetFrame(0).GetMethod().Name;
                }
                catch (Exception)
                {
                }

                string output = ConstructExceptionOutput(title, line, e);
                LogError(output);
            }
            catch (Exception ex)
            {
                WriteGlobalDebug(title, ex);
            }
        }

        //###################################################################################################
        //#
        //#   Log method
        //#
        //##################################³#################################################################
        #region LogMethods

        /// <summary>
        /// Logs an informal log entry based on the internal Log4Net Logging framework
        /// </summary>
        /// <param name="text">Text to log</param>
        private void LogInfo(string text)
        {
            log.Info(text);
        }

        /// <summary>
        /// Logs a debugging log entry based on the internal Log4Net Logging framework
        /// </summary>
        /// <param name="text">Text to log</param>
        private void LogDebug(string text)
        {
            log.Debug(text);
        }

        /// <summary>
        /// Logs an error log entry based on the internal Log4Net Logging framework
        /// </summary>
        /// <param name="text">Text to log</param>
        private void LogError(string text)
        {
            log.Error(text);
        }

        #endregion
        //###################################################################################################
        //#
        //#   Construct Method
        //#
        //##################################³#################################################################
        #region LogOutputConstruction


        /// <summary>
        /// Prepares strings for generic logging outputs (Debug and Log)
        /// </summary>
        /// <param name="logIdentifyer"></param>
        /// <param name="title"></param>
        /// <param name="inputArray"></param>
        /// <param name="isHighlighted"></param>
        /// <param name="includeArray"></param>
        /// <returns></returns>
        private string ConstructGenericLogText(string logIdentifyer, string title, int line, object[] inputArray, bool isHighlighted, bool includeArray)
        {
            IEnumerable lines;
            string output=string.Empty;

            // A null title is printed as the text "null".
            if (title == null)
                title = "null";

            if (isHighlighted)
            {
                output += "[Ln:" + line + " ";
                output += "TID:" + Thread.CurrentThread.Name+"]";
                output += Environment.NewLine + "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx" + Environment.NewLine;
                output += title;
            }
            else
            {
                output += "[Ln:" + line + " ";
                output += "TID:" + Thread.CurrentThread.ManagedThreadId + "]";
                output += " " + title;
            }
            

            if (includeArray)
            {
                // A null or empty array is replaced by one marker line, so an array entry always
                // has at least one line after the title.
                if (inputArray == null)
                    inputArray = new[] { ">DevMsg: Array is null<" };
                else if (inputArray.Length <= 0)
                    inputArray = new[] { ">DevMsg: Array is empty<" };

                // A single argument that is itself an array or a non-generic ICollection is
                // expanded into its elements. A List<string> {"a","b"} gives the lines "a" and
                // "b". A single null element is not expanded and prints "null".
                if (inputArray.Length == 1 && inputArray[0] != null)
                {
                    if (inputArray[0].GetType().IsArray)
                        lines = inputArray[0] as IEnumerable;
                    else if (typeof(ICollection).IsAssignableFrom(inputArray[0].GetType()))
                        lines = inputArray[0] as IEnumerable;
                    else if (typeof(System.Collections.Generic.ICollection<>).IsAssignableFrom(inputArray[0].GetType()))
                        lines = inputArray[0] as IEnumerable;
                    else
                        lines = inputArray;
                }
                else
                    lines = inputArray;
            }
            else
                lines = new object[0];

            if (lines != null)
            {
                foreach (var entry in lines)
                {
                    output += Environment.NewLine;
                    // Null elements are printed as "null", so each element always yields one line.
                    if (entry != null)
                        output += entry;
                    else
                        output += "null";
                }
            }

            if (isHighlighted)
            {
                output += Environment.NewLine + "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
            }

            return output;
        }

        /// <summary>
        /// Prepares strings for Exception logging
        /// </summary>
        /// <param name="title"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private string ConstructExceptionOutput(string title, int line, Exception e)
        {
            if (title == null)
                title = "null";

            var data = new System.Collections.Generic.List<string>();

            if (e != null)
            {
                // The empty entries become blank lines around the Exception line.
                data.Add(string.Empty);
                // The exception's ToString already contains the message, the stack trace and the
                // inner exceptions. The lines below repeat single fields so they are easy to find.
                data.Add("Exception:\t" + e);
                data.Add(string.Empty);
                data.Add("Type:\t\t" + e.GetType());

                if (e.Message != null)
                    data.Add("Message:\t" + e.Message);

                if (e.Source != null)
                    data.Add("Source:\t\t" + e.Source);

                if (e.TargetSite != null)
                    data.Add("TargetSite:\t" + e.TargetSite);

                // Concatenation uses the dictionary's ToString, so this line shows its type name
                // rather than its entries.
                if (e.Data != null)
                    data.Add("Data:\t\t" + e.Data);

                return ConstructGenericLogText(Error, title, line, data.ToArray(), true, true);
            }

            // A null exception still produces a framed entry with the title, followed by the
            // "Array is null" marker.
            return ConstructGenericLogText(Error, title, line, null, true, true);
        }

        /// <summary>
        /// Prepares strings for Eye catching debug lines
        /// </summary>
        /// <param name="title"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private string ConstructEyeCatchingOutput(string title, int line, string text)
        {
            if (title == null)
                title = "EyeCatchingDebugLine";
            if (text == null)
                text = "null";

            var eyeLine = string.Empty;

            // One '=' per title character, so the frame rows grow with the header line that
            // contains the title.
            for (int i = 0; i < title.Length; i++)
            {
                eyeLine += "=";
            }


            var lines = new[]{
                "===================" + eyeLine + "=============================",
                "======== EC DEBUG : " + title + " ===========================",
                "\t" + text,
                "===================" + eyeLine + "============================="
            };

            // The title also goes into the prefix line, so it appears both there and in the
            // header.
            return ConstructGenericLogText(Debug, title, line, lines, false, true);
        }

        #endregion
        //###################################################################################################
        //#
        //#   Global Debug
        //#
        //##################################³#################################################################
        /// <summary>
        /// Writes lines into assembly debug window
        /// </summary>
        /// <param name="line">Line to write</param>
        protected void WriteGlobalDebug(string line)
        {
        }

        /// <summary>
        /// Writes lines into assembly debug window
        /// </summary>
        /// <param name="lines">Lines to write</param>
        
        protected void WriteGlobalDebug(string line, object[] lines)
        {
            foreach (var o in lines)
            {
            }
        }

        /// <summary>
        /// Writes lines into assembly debug window
        /// </summary>
        /// <param name="e">Exception to write</param>
        
        protected void WriteGlobalDebug(string line, Exception e)
        {
        }

        //###################################################################################################
        //#
        //#   Obsolete
        //#
        //##################################³#################################################################
        #region Obsolete

        [Obsolete("Log4Net already provides the functionality to log to the console. See commentary in this method to get a 'how to'")]
        private void LogLineToConsole(string line)
        {
            /*
             * To enable console logging use logging factory:
             * <logger name="Dorbevio.API.Tracing.Logging.Log">
             *      <level value="DEBUG" />
             *      <appender-ref ref="ConsoleAppender" />
             * </logger>
             */
            if (consoleLog)
                Console.WriteLine(line);
        }

        [Obsolete("Log4Net already provides the functionality to log to the console. See commentary in this method to get a 'how to'")]
        public void EnableConsoleLog()
        {
            /*
             * To enable console logging use logging factory:
             * <logger name="Dorbevio.API.Tracing.Logging.Log">
             *      <level value="DEBUG" />
             *      <appender-ref ref="ConsoleAppender" />
             * </logger>
             */
            consoleLog = true;
        }

        [Obsolete("Log4Net already provides the functionality to log to the console. See commentary in this method to get a 'how to'")]
        public void DisableConsoleLog()
        {
            /*
             * To enable console logging use logging factory:
             * <logger name="Dorbevio.API.Tracing.Logging.Log">
             *      <level value="DEBUG" />
             *      <appender-ref ref="ConsoleAppender" />
             * </logger>
             */
            consoleLog = false;
        }

        [Obsolete("Is only used by obsolete methods")]
        protected bool consoleLog;

        #endregion
        //###################################################################################################
        //#
        //#   debug methods
        //#
        //##################################³#################################################################
        #region DebugMethods

        public void LogAssemblyInfos()
        {
            try
            {
                // GetExecutingAssembly is this logging library, not the application that uses it.
                var assemblyTitleAttribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
                var company = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
                var assemblyFileVersionAttribute = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof (AssemblyFileVersionAttribute));

                // Four separate entries. When an attribute is missing, the cast yields null and
                // reading it throws. The catch then logs that exception after the lines already
                // written.
                WriteLogLine(@"Assembly Title: " + assemblyTitleAttribute.Title);
                WriteLogLine(@"Company: " + company.Company);
                WriteLogLine(@"File Version: " + assemblyFileVersionAttribute.Version);
                WriteLogLine(@"File Location: " + Directory.GetCurrentDirectory());
            }
            catch (Exception e)
            {

                WriteErrorException(e);
            }
        }

        #endregion
    }
}
