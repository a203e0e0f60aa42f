namespace Dorbevio.API.Tracing.Logging
{
    using System;
    using JetBrains.Annotations;

    /// <summary>
    /// Logging interface
    /// </summary>
    public interface ILog
    {
        #region Logger Initializations

        /// <summary>
        /// Initializes the logger instance to work for the context of "binding" to a string.
        /// </summary>
        /// <param name="nameOfLoggingInstance">The name of logging instance.</param>
        void Initialize(string nameOfLoggingInstance);

        /// <summary>
        /// Initializes the loging instance to work for the context of "binding" to a type.
        /// </summary>
        /// <param name="typeOfLoggingInstance">The type of logging instance.</param>
        void Initialize(Type typeOfLoggingInstance);

        /// <summary>
        /// Initializes the logging instance to work for the context of "binding" to a instance.
        /// </summary>
        /// <param name="loggingInstance">The logging instance.</param>
        void Initialize(object loggingInstance);

        /// <summary>
        /// Gets the name of the log file, where logging informaition are written to.
        /// </summary>
        /// <returns>Name of the log file.</returns>
        string GetLogFileName();

        #endregion

        #region Writing 'Info' Messages

        /// <summary>
        /// Writes an object as 'info' message to the log.
        /// </summary>
        /// <param name="obj">The object.</param>
        void WriteInfoObject(object obj);
        
        /// <summary>
        /// Writes an array of objects as the 'info' message tpo the log.
        /// </summary>
        /// <param name="title">The title for the object array.</param>
        /// <param name="someLines">single objects or an array of objects.</param>
        void WriteInfoArray(string title, params object[] someLines);

        /// <summary>
        /// Writes a formatted 'info' message to the log after having converted the message text with the {0} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        [StringFormatMethod("text")]
        void WriteInfo(
            string text,
            object arg1);

        /// <summary>
        /// Writes a formatted 'info' message to the log after having converted the message text with the {1} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        [StringFormatMethod("text")]
        void WriteInfo(
            string text,
            object arg1,
            object arg2);

        /// <summary>
        /// Writes a formatted 'info' message to the log after having converted the message text with the {2} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="arg1">The argument1.</param>
        /// <param name="arg2">The argument2.</param>
        /// <param name="arg3">The argument 3.</param>
        [StringFormatMethod("text")]
        void WriteInfo(
            string text,
            object arg1,
            object arg2,
            object arg3);

        /// <summary>
        /// Writes a formatted 'info' message to the log after having converted the message text with argment fields.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args">The args as arguments for the text fields.</param>
        [StringFormatMethod("text")]
        void WriteInfo(
            string text,
            params object[] args);

        #endregion

        #region Writing 'Debug' Messages

        /// <summary>
        /// Writes an object as debug-message to the log.
        /// </summary>
        /// <param name="obj">The object.</param>
        void WriteDebugObject(object obj);
        
        /// <summary>
        /// Writes the debug array of objects as debug-message to the log.
        /// </summary>
        /// <param name="title">The title for this object array.</param>
        /// <param name="someLines">arbitrary number of objects.</param>
        void WriteDebugArray(string title, params object[] someLines);

        /// <summary>
        /// Writes a formatted 'debug' message to the log after having converted the message text with the {0} syntax.
        /// </summary>
        /// <param name="text">The text with fields.</param>
        /// <param name="args1">The argument1.</param>
        [StringFormatMethod("text")]
        void WriteDebug(
            string text,
            object args1);

        /// <summary>
        /// Writes a formatted 'debug' message to the log after having converted the message text with the {1} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args1">The argument1.</param>
        /// <param name="args2">The argument2.</param>
        [StringFormatMethod("text")]
        void WriteDebug(
            string text,
            object args1,
            object args2);

        /// <summary>
        /// Writes a formatted 'debug' message to the log after having converted the message text with the {2} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args1">The argument1.</param>
        /// <param name="args2">The argument2.</param>
        /// <param name="args3">The argument3.</param>
        [StringFormatMethod("text")]
        void WriteDebug(
            string text,
            object args1,
            object args2,
            object args3);

        /// <summary>
        /// Writes a formatted 'debug' message to the log after having converted the message text with argment fields.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args">The args.</param>
        [StringFormatMethod("text")]
        void WriteDebug(
            string text,
            params object[] args);

        /// <summary>
        /// Writes an eye-catching debug line to the log.
        /// </summary>
        /// <param name="content">The content is added in an eye-catching debug message.</param>
        void WriteEyeCatchingDebug(
            string content);

        /// <summary>
        /// Writes an eye-catching debug line to the log.
        /// </summary>
        /// <param name="title">The title which will be added to the head of the debug message.</param>
        /// <param name="content">The content is added in an eye-catching debug message.</param>
        void WriteEyeCatchingDebug(
            string title,
            string content);

        #endregion

        #region Writing 'Error' Messages

        /// <summary>
        /// Writes an object as 'error' message to the log.
        /// </summary>
        /// <param name="obj">The object.</param>
        void WriteErrorObject(object obj);
        
        /// <summary>
        /// Writes the array of objects as error-message to the log.
        /// </summary>
        /// <param name="title">The title for this object array.</param>
        /// <param name="someLines">arbitrary number of objects.</param>
        void WriteErrorArray(string title, params object[] someLines);

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the message text with the {0} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args1">The argument1.</param>
        [StringFormatMethod("text")]
        void WriteError(
            string text,
            object args1);

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the message text with the {1} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args1">The argument1.</param>
        /// <param name="args2">The argument2.</param>
        [StringFormatMethod("text")]
        void WriteError(
            string text,
            object args1,
            object args2);

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the message text with the {2} syntax.
        /// </summary>
        /// <param name="text">The text with {0} fields.</param>
        /// <param name="args1">The argument1.</param>
        /// <param name="args2">The argument2.</param>
        /// <param name="args3">The argument3.</param>
        [StringFormatMethod("text")]
        void WriteError(
            string text,
            object args1,
            object args2,
            object args3);

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the message text with argment fields.
        /// </summary>
        /// <param name="text">The text with fields.</param>
        /// <param name="args">The args.</param>
        [StringFormatMethod("text")]
        void WriteError(
            string text,
            params object[] args);

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the exception message text.
        /// </summary>
        /// <param name="title">The title or header message for this error.</param>
        /// <param name="e">The Exception.</param>
        void WriteErrorException(
            string title,
            Exception e);

        /// <summary>
        /// Writes a formatted 'error' message to the log after having converted the exception message text.
        /// </summary>
        /// <param name="e">The Exception.</param>
        /// <param name="callingMethod">The calling method.</param>
        void WriteErrorException(
            Exception e,
            string callingMethod = "");

        #endregion

        /// <summary>
        /// Logs the assembly infos like version, production location, and so on.
        /// To learn what an Assmebly is, see https://msdn.microsoft.com/en-us/library/mt458352.aspx.
        /// </summary>
        void LogAssemblyInfos();

        /// <summary>
        /// Writes a debug line with empty content to the log.
        /// </summary>
        void NewLine();
    }
}
