using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Dorbevio.API.Utilities.ServiceLocator;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;

namespace Dorbevio.API.Tracing.Logging
{
    /// <summary>
    /// NonShared: each import gets its own instance, and it is unusable until an Initialize
    /// overload has set log and loggerName. All instances feed the one shared LogWorker queue, so
    /// entries are written on the worker thread in the order they were enqueued.
    /// </summary>
    [Export(typeof(ILog))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LogHelper : ILog
    {
        /// <summary>
        /// Worker Thread To Do Logging.
        /// </summary>
        internal static LogWorker LogWorker { get { return ServiceLocator.GetInstance<LogWorker>(); } }

        /// <summary>
        /// The names of the methods of this class. Generated at initialization of the log instance.
        /// </summary>
        private List<string> methods;

        /// <summary>
        /// The log4net logging instance.
        /// </summary>
        protected log4net.ILog log;

        /// <summary>
        /// The passed string to the log helper instance which is used as a kind of category in the log.
        /// </summary>
        protected string loggerName;

        #region ILog Interface Implementation

        /// <summary>
        /// Initializes the logger instance with a string value describing the object's name or context.
        /// </summary>
        /// <param name="nameOfLoggingInstance">Name of logging instance.</param>
        public void Initialize(string nameOfLoggingInstance)
        {
            loggerName = nameOfLoggingInstance;
            // GlobalContext values are visible from every thread, including the worker thread that
            // performs the writes.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            // The log4net configuration is read again on every Initialize call.
            XmlConfigurator.Configure();
            // ThreadContext values belong to the calling thread only. This one stores that
            // thread's local time in invariant-culture form.
            ThreadContext.Properties["logdate"] = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            // log4net returns the same logger for the same name, so instances initialized with
            // equal names write to one category.
            log = LogManager.GetLogger(nameOfLoggingInstance);

            // get the names of all methods of this class
            List<string> names = new List<string>();

            MethodInfo[] publicMethods = typeof(LogHelper)
                .GetMethods(BindingFlags.Public);
            foreach (MethodInfo methodInfo in publicMethods)
                names.Add(methodInfo.Name);

            MethodInfo[] nonPublicMethods = typeof(LogHelper)
                .GetMethods(BindingFlags.NonPublic);
            foreach (MethodInfo methodInfo in nonPublicMethods)
                names.Add(methodInfo.Name);

            methods = names;
        }

        /// <summary>
        /// Initializes the logger instance with a type description which is determined because of the name of the given type.
        /// </summary>
        /// <param name="typeOfLoggingInstance">Type of logging instance.</param>
        public void Initialize(Type typeOfLoggingInstance)
        {
            // Only the short name is used and the namespace is dropped.
            Initialize(typeOfLoggingInstance.Name);
        }

        /// <summary>
        /// Initializes the logger instance with a class instance description which is determined because of the name of the object's type name.
        /// </summary>
        /// <param name="loggingInstance">The logging instance.</param>
        public void Initialize(object loggingInstance)
        {
            // Throws for null. The runtime type is used, not the declared type.
            Initialize(loggingInstance.GetType().Name);
        }

        /// <summary>
        /// Gets the name of the log file, where logging informaition are written to.
        /// </summary>
        /// <returns>Name of the log file.</returns>
        public string GetLogFileName()
        {
            // Only appenders attached to the root logger are considered. The cast assumes the
            // default Hierarchy repository and throws for any other repository type.
            FileAppender fileAppender = ((Hierarchy)LogManager.GetRepository())
                .Root.Appenders.OfType<FileAppender>().FirstOrDefault();
            // Returns an empty string, not null, when no file appender is configured.
            return fileAppender == null ? string.Empty : fileAppender.File;
        }

        /// <summary>
        /// Writes an object as 'info' message to the log.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void WriteInfoObject(object obj)
        {
            var logData = new LogData();
            
            // Null is logged as the text "null" rather than as an empty line.
            string editedLogText = obj != null ? obj.ToString() : "null";

            try
            {
                // The line is built here, on the caller's thread, because it captures the
                // timestamp, the calling line and the thread id. The worker thread only hands the
                // finished line to log4net.
                string logTextLine = ConstructGenericLogText(editedLogText, null, false, false);

                logData.LogLevel = LogLevel.Info;
                logData.Log = log;
                logData.Line = logTextLine;

                // This only enqueues the entry. The write happens later, so an exception from
                // log4net never reaches the caller.
                LogWorker.AddLogData(logData);
            }
            catch (Exception)
            {
                // Any failure while building or enqueuing the entry ends here and is not rethrown.
                WriteGlobalDebug(editedLogText);
            }
        }

        /// <summary>
        /// Writes an array of objects as the 'info' message tpo the log.
        /// </summary>
        /// <param name="title">The title for the object array.</param>
        /// <param name="someLines">single objects or an array of objects.</param>
        public void WriteInfoArray(string title, params object[] someLines)
        {
            var logData = new LogData();

            try
            {
                // With includeArray true, each element of someLines goes on its own line below the
                // title. ConstructGenericLogText describes how a single array argument is
                // expanded.
                string logTextLine = ConstructGenericLogText(title, someLines, false, true);

                logData.LogLevel = LogLevel.Info;
                logData.Log = log;
                logData.Line = logTextLine;

                LogWorker.AddLogData(logData);
            }
            catch (Exception)
            {
                WriteGlobalDebug(title, someLines);
            }
        }

        /// <summary>
        /// Writes a formatted 'info' message to the log after having converted the message text with the {0} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        public void WriteInfo(string text, object arg1)
        {
            // Null arguments are rendered as empty text, and a malformed format falls back to
            // literal replacement. text must not be null, because the fallback calls text.Replace
            // outside any try block here.
            WriteInfoObject(GetFormattedString(text, arg1));
        }

        /// <summary>
        /// Writes a formatted 'info' message to the log after having converted the message text with the {1} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        public void WriteInfo(string text, object arg1, object arg2)
        {
            WriteInfoObject(GetFormattedString(text, arg1, arg2));
        }

        /// <summary>
        /// Writes a formatted 'info' message to the log after having converted the message text with the {2} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        /// <param name="arg3">The argument 3.</param>
        public void WriteInfo(string text, object arg1, object arg2, object arg3)
        {
            WriteInfoObject(GetFormattedString(text, arg1, arg2, arg3));
        }

        /// <summary>
        /// Writes a formatted 'info' message to the log after having converted the message text with argment fields.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args">The args as arguments for the text fields.</param>
        public void WriteInfo(string text, params object[] args)
        {
            // args must not be null. Both string.Format and the fallback loop throw on a null
            // array, and this happens before the try block in WriteInfoObject.
            WriteInfoObject(GetFormattedString(text, args));
        }

        /// <summary>
        /// Writes an object as debug-message to the log.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void WriteDebugObject(object obj)
        {
            var logData = new LogData();

            string editedLogText = obj != null ? obj.ToString() : "null";

            try
            {
                // This uses the same layout as the info entry; only the level differs.
                string logTextLine = ConstructGenericLogText(editedLogText, null, false, false);

                logData.LogLevel = LogLevel.Debug;
                logData.Log = log;
                logData.Line = logTextLine;

                LogWorker.AddLogData(logData);
            }
            catch (Exception)
            {
                WriteGlobalDebug(editedLogText);
            }
        }

        /// <summary>
        /// Writes the debug array of objects as debug-message to the log.
        /// </summary>
        /// <param name="title">The title for this object array.</param>
        /// <param name="someLines">arbitrary number of objects.</param>
        public void WriteDebugArray(string title, params object[] someLines)
        {
            var logData = new LogData();
            
            try
            {
                string logTextLine = ConstructGenericLogText(title, someLines, false, true);

                logData.LogLevel = LogLevel.Debug;
                logData.Log = log;
                logData.Line = logTextLine;

                LogWorker.AddLogData(logData);
            }
            catch (Exception)
            {
                WriteGlobalDebug(title, someLines);
            }
        }

        /// <summary>
        /// Writes a formatted 'debug' message to the log after having converted the message text with the {0} syntax.
        /// </summary>
        /// <param name="text">The text with fields.</param>
        /// <param name="arg1">The argument1.</param>
        public void WriteDebug(string text, object arg1)
        {
            WriteDebugObject(GetFormattedString(text, arg1));
        }

        /// <summary>
        /// Writes a formatted 'debug' message to the log after having converted the message text with the {1} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        public void WriteDebug(string text, object arg1, object arg2)
        {
            WriteDebugObject(GetFormattedString(text, arg1, arg2));
        }

        /// <summary>
        /// Writes a formatted 'debug' message to the log after having converted the message text with the {2} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        /// <param name="arg3">The argument3.</param>
        public void WriteDebug(string text, object arg1, object arg2, object arg3)
        {
            WriteDebugObject(GetFormattedString(text, arg1, arg2, arg3));
        }

        /// <summary>
        /// Writes a formatted 'debug' message to the log after having converted the message text with argment fields.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args">The args.</param>
        public void WriteDebug(string text, params object[] args)
        {
            WriteDebugObject(GetFormattedString(text, args));
        }

        /// <summary>
        /// Writes an eye-catching debug line to the log.
        /// </summary>
        /// <param name="content">The content is added in an eye-catching debug message.</param>
        public void WriteEyeCatchingDebug(string content)
        {
            var logData = new LogData();
            
            try
            {
                // A null title becomes "EyeCatchingDebugLine".
                string debugText = ConstructEyeCatchingOutput(null, content);

                logData.LogLevel = LogLevel.Debug;
                logData.Log = log;
                logData.Line = debugText;

                LogWorker.AddLogData(logData);
            }
            catch (Exception)
            {
                WriteGlobalDebug(content);
            }
        }

        /// <summary>
        /// Writes an eye-catching debug line to the log.
        /// </summary>
        /// <param name="title">The title which will be added to the head of the debug message.</param>
        /// <param name="content">The content is added in an eye-catching debug message.</param>
        public void WriteEyeCatchingDebug(string title, string content)
        {
            var logData = new LogData();
            
            try
            {
                string debugText = ConstructEyeCatchingOutput(title, content);

                logData.LogLevel = LogLevel.Debug;
                logData.Log = log;
                logData.Line = debugText;

                LogWorker.AddLogData(logData);
            }
            catch (Exception)
            {
                // A null title concatenates as empty text, giving ": content".
                WriteGlobalDebug(title + ": " + content);
            }
        }

        /// <summary>
        /// Writes an object as 'error' message to the log.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void WriteErrorObject(object obj)
        {
            var logData = new LogData();
            
            string editedLogText = obj != null ? obj.ToString() : "null";

            try
            {
                // isHighlighted frames the entry between rows of x characters so that errors stand
                // out.
                string logTextLine = ConstructGenericLogText(editedLogText, null, true, false);

                logData.LogLevel = LogLevel.Error;
                logData.Log = log;
                logData.Line = logTextLine;

                LogWorker.AddLogData(logData);
            }
            catch (Exception)
            {
                WriteGlobalDebug(editedLogText);
            }
        }

        /// <summary>
        /// Writes the array of objects as error-message to the log.
        /// </summary>
        /// <param name="title">The title for this object array.</param>
        /// <param name="someLines">arbitrary number of objects.</param>
        public void WriteErrorArray(string title, params object[] someLines)
        {
            var logData = new LogData();

            try
            {
                string logTextLine = ConstructGenericLogText(title, someLines, true, true);

                logData.LogLevel = LogLevel.Error;
                logData.Log = log;
                logData.Line = logTextLine;

                LogWorker.AddLogData(logData);
            }
            catch (Exception)
            {
                WriteGlobalDebug(title, someLines);
            }
        }

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the message text with the {0} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        public void WriteError(string text, object arg1)
        {
            WriteErrorObject(GetFormattedString(text, arg1));
        }

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the message text with the {1} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        public void WriteError(string text, object arg1, object arg2)
        {
            WriteErrorObject(GetFormattedString(text, arg1, arg2));
        }

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the message text with the {2} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        /// <param name="arg3">The argument3.</param>
        public void WriteError(string text, object arg1, object arg2, object arg3)
        {
            WriteErrorObject(GetFormattedString(text, arg1, arg2, arg3));
        }

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the message text with argment fields.
        /// </summary>
        /// <param name="text">The text with fields.</param>
        /// <param name="args">The args.</param>
        public void WriteError(string text, params object[] args)
        {
            WriteErrorObject(GetFormattedString(text, args));
        }

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the exception message text.
        /// </summary>
        /// <param name="title">The title or header message for this error.</param>
        /// <param name="e">The Exception.</param>
        public void WriteErrorException(string title, Exception e)
        {
            var logData = new LogData();

            try
            {
                // A null exception still produces an entry, consisting of the title and a
                // placeholder line.
                string logTextLine = ConstructExceptionOutput(title, e);

                logData.LogLevel = LogLevel.Error;
                logData.Log = log;
                logData.Line = logTextLine;

                LogWorker.AddLogData(logData);
            }
            catch (Exception e1)
            {
                // The exception passed in is not forwarded. The catch receives only the title and
                // the new exception.
                WriteGlobalDebug(title, e1);
            }
        }

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the exception message text.
        /// </summary>
        /// <param name="e">The Exception.</param>
        /// <param name="callingMethod">The calling method.</param>
        public void WriteErrorException(Exception e, string callingMethod = "")
        {
            var logData = new LogData();
            // This is set before the try so the catch has a title even if the failure happens
            // early.
            string title = "Error";

            try
            {
                // A null or empty callingMethod keeps the default title "Error".
                if (!string.IsNullOrEmpty(callingMethod))
                {
                    title = callingMethod;
                }

                string logTextLine = ConstructExceptionOutput(title, e);

                logData.LogLevel = LogLevel.Error;
                logData.Log = log;
                logData.Line = logTextLine;

                LogWorker.AddLogData(logData);
            }
            catch (Exception e1)
            {
                WriteGlobalDebug(title, e1);
            }
        }

        /// <summary>
        /// Logs the assembly infos like version, production location, and so on.
        /// To learn what an Assmebly is, see https://msdn.microsoft.com/en-us/library/mt458352.aspx.
        /// </summary>
        public void LogAssemblyInfos()
        {
            var logData = new LogData();

            try
            {
                // These attributes are read from the assembly that contains this class, which is
                // the logging library, not the calling application.
                var assemblyTitleAttribute = (AssemblyTitleAttribute)
                    Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
                var company = (AssemblyCompanyAttribute)
                    Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
                var assemblyFileVersionAttribute = (AssemblyFileVersionAttribute)
                    Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyFileVersionAttribute));

                StringBuilder sb = new StringBuilder();
                // A missing attribute leaves the cast result null and throws here. The catch then
                // logs it as an error titled "Error".
                sb.AppendLine("Assembly Title: " + assemblyTitleAttribute.Title);
                sb.AppendLine("Company: " + company.Company);
                sb.AppendLine("File Version: " + assemblyFileVersionAttribute.Version);
                // This is the process working directory, which can differ from the folder holding
                // the assembly file.
                sb.AppendLine("File Location: " + Directory.GetCurrentDirectory());

                // The text is used as a format string with no arguments. If it contains braces,
                // Format may throw, and the fallback then returns the text unchanged.
                WriteInfo(sb.ToString());
            }
            catch (Exception e1)
            {
                WriteErrorException(e1);
            }
        }

        /// <summary>
        /// Writes a debug line with empty content to the log.
        /// </summary>
        public void NewLine()
        {
            try
            {
                // This resolves to the params overload with no arguments. The result is an entry
                // with the header but no message text.
                WriteDebug(string.Empty);
            }
            catch (Exception)
            {
                WriteGlobalDebug("newLine");
            }
        }

        #endregion

        #region Internal Helper Methods

        /// <summary>
        /// Gets the formatted string, which will replace fields in the given string with the corresponding parameter argument.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="args1">The args1.</param>
        /// <returns>Formatted string with arguments inserted.</returns>
        protected string GetFormattedString(string text, object args1)
        {
            // normalize the arguments if necessary
            args1 = args1 ?? string.Empty;

            // insert argument fields in the given string
            try
            {
                // This catches FormatException from malformed or out-of-range placeholders. For
                // example, "Count {0} of {1" with args1 = 5 gives "Count 5 of {1", and "Text {1}"
                // with one argument stays "Text {1}".
                return string.Format(text, args1);
            }
            catch (Exception)
            {
                // Only the exact token "{0}" is replaced. Placeholders with format or alignment,
                // such as "{0:N2}", are left as written.
                return text.Replace("{0}", args1.ToString());
            }
        }

        /// <summary>
        /// Gets the formatted string, which will replace fields in the given string with the corresponding parameter argument.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="args1">The args1.</param>
        /// <param name="args2">The args2.</param>
        /// <returns>Formatted string with arguments inserted.</returns>
        protected string GetFormattedString(string text, object args1, object args2)
        {
            // normalize the arguments if necessary
            args1 = args1 ?? string.Empty;
            args2 = args2 ?? string.Empty;

            // insert argument fields in the given string
            string formattedString;
            try
            {
                formattedString = string.Format(text, args1, args2);
            }
            catch (Exception)
            {
                formattedString = text.Replace("{0}", args1.ToString());
                formattedString = formattedString.Replace("{1}", args2.ToString());
            }

            return formattedString;
        }

        /// <summary>
        /// Gets the formatted string, which will replace fields in the given string with the corresponding parameter argument.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="args1">The args1.</param>
        /// <param name="args2">The args2.</param>
        /// <param name="args3">The args3.</param>
        /// <returns>Formatted string with arguments inserted.</returns>
        protected string GetFormattedString(string text, object args1, object args2, object args3)
        {
            // normalize the arguments if necessary
            args1 = args1 ?? string.Empty;
            args2 = args2 ?? string.Empty;
            args3 = args3 ?? string.Empty;

            // insert argument fields in the given string
            string formattedString;
            try
            {
                formattedString = string.Format(text, args1, args2, args3);
            }
            catch (Exception)
            {
                formattedString = text.Replace("{0}", args1.ToString());
                formattedString = formattedString.Replace("{1}", args2.ToString());
                formattedString = formattedString.Replace("{2}", args3.ToString());
            }

            return formattedString;
        }

        /// <summary>
        /// Gets the formatted string, which will replace fields in the given string with the corresponding parameter arguments.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="args">The args.</param>
        /// <returns>Formatted string with arguments inserted.</returns>
        protected string GetFormattedString(string text, params object[] args)
        {
            // insert argument fields in the given string
            string formattedString;
            try
            {
                formattedString = string.Format(text, args);
            }
            catch (Exception)
            {
                // The fallback replaces "{0}", "{1}" and so on by position.
                int count = 0;
                formattedString = text;

                foreach (object currentArg in args)
                {
                    // A null element becomes empty text, matching how string.Format renders null.
                    string currentArgValue = currentArg == null ? string.Empty : currentArg.ToString();
                    formattedString = formattedString.Replace("{" + count + "}", currentArgValue);
                    count++;
                }
            }

            return formattedString;
        }

        /// <summary>
        /// Constructs the log text.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="inputArray">The input array.</param>
        /// <param name="isHighlighted">if set to <c>true</c> [is highlighted].</param>
        /// <param name="includeArray">if set to <c>true</c> include the message array.</param>
        /// <returns>the log text.</returns>
        protected string ConstructGenericLogText(
            string title,
            object[] inputArray,
            bool isHighlighted,
            bool includeArray)
        {
            // This is local time with milliseconds, taken when the entry is built rather than when
            // the worker writes it.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff");
            IEnumerable array;
            var sb = new StringBuilder();

            if (title == null)
                title = "null";
            sb.AppendFormat("{0} ", timestamp);
            sb.AppendFormat("[{0}] ", loggerName);

            // The Ln part is omitted when GetLineNumber returns null. It can show 0 when symbol
            // files are not available.
            int? linenumber = GetLineNumber();
            if (linenumber != null)
            {
                sb.Append("[");
                sb.AppendFormat("Ln:{0}", linenumber);
                sb.Append("]");
            }

            // The thread name appears only for named threads. Example header: "<timestamp>
            // [Orders][Ln:42][TID:7(Worker)]: message".
            string threadName = Thread.CurrentThread.Name;
            if (!string.IsNullOrEmpty(threadName))
            {
                sb.Append("[");
                sb.AppendFormat("TID:{0}({1})", Thread.CurrentThread.ManagedThreadId, threadName);
                sb.Append("]");
            }
            else
            {
                sb.Append("[");
                sb.AppendFormat("TID:{0}", Thread.CurrentThread.ManagedThreadId);
                sb.Append("]");
            }

            sb.Append(":");
            // When highlighted, the title goes on its own line after a row of x characters.
            // Otherwise it follows the colon after one space.
            if (isHighlighted)
            {
                sb.AppendFormat("{0}xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx{0}", Environment.NewLine);
                sb.Append(title);
            }
            else
            {
                sb.Append(" " + title);
            }

            // include the message array
            if (includeArray)
            {
                // normalize the given parameter array
                if (inputArray == null)
                {
                    // Null and empty arrays are replaced by a single placeholder line, so array
                    // entries always have at least one body line.
                    inputArray = new object[] { ">DevMsg: Array is null<" };
                }
                else if (inputArray.Length <= 0)
                {
                    inputArray = new object[] { ">DevMsg: Array is empty<" };
                }

                // A single argument that is itself an array or a non-generic ICollection is listed
                // element by element. For example, WriteInfoArray("ids", new[] { 1, 2 }) passes
                // the int[] as one params element, because int[] is not object[], and it prints as
                // the lines "1" and "2". A string[] converts to object[] directly and is already
                // the params array.
                if (inputArray.Length == 1 && inputArray[0] != null)
                {
                    if (inputArray[0].GetType().IsArray)
                    {
                        // it's an array (of objects),
                        // so let it behave like an array
                        array = inputArray[0] as IEnumerable;
                    }
                    else if (typeof(ICollection).IsAssignableFrom(inputArray[0].GetType()))
                    {
                        // This covers List<T>, Dictionary and similar types, which implement the
                        // non-generic ICollection. A dictionary prints one KeyValuePair per line.
                        array = inputArray[0] as IEnumerable;
                    }
                    else if (typeof(ICollection<>).IsAssignableFrom(inputArray[0].GetType()))
                    {
                        array = inputArray[0] as IEnumerable;
                    }
                    else
                    {
                        // it's a single object,
                        // so let it behave like an array
                        array = inputArray;
                    }
                }
                else
                {
                    array = inputArray;
                }
            }
            else
            {
                // Without includeArray, inputArray is ignored and only the header and title are
                // written.
                array = new object[] { };
            }

            if (array != null)
            {
                foreach (object o in array)
                {
                    // Every element starts on a new line, and null elements print as "null".
                    sb.AppendLine();
                    if (o != null)
                    {
                        sb.Append(o);
                    }
                    else
                    {
                        sb.Append("null");
                    }
                }
            }

            if (isHighlighted)
            {
                // The closing row matches the opening one and has no trailing newline.
                sb.Append(Environment.NewLine + "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the number of the calling line where the method is called from.
        /// </summary>
        /// <returns>The line number, where this method is called at the top of the stack trace.</returns>
        private int? GetLineNumber()
        {
            // The search starts one frame above this method. It stops at the first frame whose
            // method is reflected from a type other than this object's runtime type. Any failure,
            // including running past the top of the stack, yields null.
            StackFrame stackFrame = null;
            int i = 0;
            bool firstTime = true;

            try
            {
                while (firstTime || i == 100)
                {
                    i++;
                    MethodBase method = new StackTrace(i, false).GetFrame(0).GetMethod();
                    Type classtype = method.ReflectedType;
                    if (classtype != GetType())
                    {
                        firstTime = false;
                        // Passing true makes the frame carry file and line data. GetFileLineNumber
                        // returns 0 when no symbols are loaded.
                        stackFrame = new StackFrame(i, true);
                    }
                }
            }
            catch (Exception)
            {
                stackFrame = null;
            }

            return stackFrame != null && i != 100
                ? stackFrame.GetFileLineNumber()
                : null;
        }

        /// <summary>
        /// Constructs the exception output.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="e">The exception.</param>
        /// <returns>
        /// the exception output lines
        /// </returns>
        protected string ConstructExceptionOutput(string title, Exception e)
        {
            if (title == null)
                title = "null";

            Exception currentException = e;
            if (currentException != null)
            {
                List<string> exceptionLines = new List<string>();
                // The leading empty item makes the exception text start on its own line after the
                // title.
                exceptionLines.Add(string.Empty);

                while (currentException != null)
                {
                    // ToString already includes inner exceptions and the stack trace. The lines
                    // below then list each level's fields separately.
                    exceptionLines.Add("Exception:\t" + currentException);
                    exceptionLines.Add(string.Empty);
                    exceptionLines.Add("Type:\t\t" + currentException.GetType());
                    if (currentException.Message != null)
                        exceptionLines.Add("Message:\t" + currentException.Message);
                    if (currentException.Source != null)
                        exceptionLines.Add("Source:\t\t" + currentException.Source);
                    if (currentException.TargetSite != null)
                        exceptionLines.Add("TargetSite:\t" + currentException.TargetSite);
                    if (currentException.Data != null)
                        exceptionLines.Add("Data:\t\t" + currentException.Data);
                    if (currentException.StackTrace != null)
                        exceptionLines.Add("StackTrace:\t" + currentException.StackTrace);
                    exceptionLines.Add("--- End of Exception ---");

                    // This marker separates one level of the InnerException chain from the next.
                    // The loop ends at the innermost exception.
                    if (currentException.InnerException != null)
                    {
                        exceptionLines.Add(string.Empty);
                        exceptionLines.Add("Inner Exception:");
                    }

                    currentException = currentException.InnerException;
                }

                return ConstructGenericLogText(title, exceptionLines.ToArray(), true, true);
            }
            else
            {
                // For a null exception the entry shows the title and the "Array is null"
                // placeholder line.
                return ConstructGenericLogText(title, null, true, true);
            }
        }

        /// <summary>
        /// Constructs the eye catching output.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        /// <returns>
        /// the eye-catchting debug text output.
        /// </returns>
        protected string ConstructEyeCatchingOutput(string title, string text)
        {
            if (title == null)
                title = "EyeCatchingDebugLine";
            if (text == null)
                text = "null";

            string eyeLine = string.Empty;
            // The border grows by one '=' per title character, so the top and bottom rows keep
            // pace with the title row.
            for (int i = 0; i < title.Length; i++)
            {
                eyeLine += "=";
            }

            string[] lines = new string[4];
            lines[0] = string.Format("==================={0}=============================", eyeLine);
            lines[1] = string.Format("======== EC DEBUG : {0} ===========================", title);
            lines[2] = string.Format("\t{0}", text);
            lines[3] = string.Format("==================={0}=============================", eyeLine);

            // The title also appears in the header after the colon, followed by the four lines.
            return ConstructGenericLogText(title, lines, false, true);
        }

        /// <summary>
        /// Called with the message when writing to the logging system failed; does nothing.
        /// </summary>
        /// <param name="line">The line.</param>
        protected void WriteGlobalDebug(string line)
        {
        }

        /// <summary>
        /// Called with a message array when writing to the logging system failed; does nothing with the elements.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="lines">The lines.</param>
        protected void WriteGlobalDebug(string line, object[] lines)
        {
            foreach (object s in lines)
            {
            }
        }

        /// <summary>
        /// Called with the message and exception when writing to the logging system failed; does nothing.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="e">The exception.</param>
        protected void WriteGlobalDebug(string line, Exception e)
        {
        }
        #endregion
    }
}
