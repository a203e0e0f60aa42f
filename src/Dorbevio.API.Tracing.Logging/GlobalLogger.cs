using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Dorbevio.API.Tracing.Logging
{
    /// <summary>
    /// Hands out LogProvider loggers cached by name. All three GetInstanceFor overloads share one
    /// dictionary and one lock, so each key is created at most once.
    /// </summary>
    [Obsolete("Use LogProvider class for asynchronous logging instead")]
    public sealed class GlobalLogger
    {
        /// <summary>
        /// Just standard lock object
        /// </summary>
        static readonly object LockObject = new object();
        static readonly object LockObj = new object();

        /// <summary>
        /// Class instance.
        /// </summary>
        static volatile GlobalLogger instance;

        /// <summary>
        /// A collection of strings for the corresponding log instance names.
        /// </summary>
        static volatile Dictionary<string, ILog> loggerList = new Dictionary<string,ILog>();

        /// <summary>
        /// Logger singleton instance.
        /// </summary>
        static volatile ILog loggerInstance;

        /// <summary>
        /// Hide default constructor.
        /// </summary>
        GlobalLogger()
        {
            // loggerInstance is assigned here, before the new object is stored in instance. A
            // reader that sees instance as non-null therefore also sees the logger.
            loggerInstance = LogProvider.GetLoggerFor("GLOBAL");
        }
        
        /// <summary>
        /// Returns an instance of this object, a log instance name extracted from the object type name.
        /// </summary>
        /// <param name="objThis">The object this for this stuff.</param>
        /// <returns><see cref="ILog"/>.</returns>
        public static ILog GetInstanceFor(object objThis)
        {
            // A null argument throws here, before the lock is taken.
            Type type = objThis.GetType();

            lock (LockObj)
            {
                // The key is the short type name. Types with the same name in different namespaces
                // get whichever logger was cached first, and GetInstanceFor("Foo") returns the
                // same entry as a type named Foo.
                if (loggerList.ContainsKey(type.Name))
                    return loggerList[type.Name];

                // The logger is created inside the lock, so two threads asking for the same new
                // name cannot both reach Add, which throws on a duplicate key.
                ILog log = LogProvider.GetLoggerFor(type);
                loggerList.Add(type.Name, log);
                return log;
            }
        }

        /// <summary>
        /// Returns an instance of this object, a log instance name extracted from the passed type name.
        /// </summary>
        /// <param name="type">The type for this stuff.</param>
        /// <returns><see cref="ILog"/>.</returns>
        public static ILog GetInstanceFor(Type type)
        {
            lock (LockObj)
            {
                if (loggerList.ContainsKey(type.Name))
                    return loggerList[type.Name];

                ILog log = LogProvider.GetLoggerFor(type);
                loggerList.Add(type.Name, log);
                return log;
            }
        }

        /// <summary>
        /// Returns an instance of this object, a log instance name extracted from the name.
        /// </summary>
        /// <param name="name">The name for this stuff.</param>
        /// <returns><see cref="ILog"/>.</returns>
        public static ILog GetInstanceFor(string name)
        {
            lock (LockObj)
            {
                // A null name makes ContainsKey throw ArgumentNullException.
                if (loggerList.ContainsKey(name))
                    return loggerList[name];

                ILog log = LogProvider.GetLoggerFor(name);
                loggerList.Add(name, log);
                return log;
            }
        }

        /// <summary>
        /// Provides a reference to the logging sinngleton instance given
        /// the name name.
        /// </summary>
        /// <param name="name">name name if needed.</param>
        /// <returns><see cref="ILog"/> singleton instance.</returns>
        [Obsolete("Use overloaded GetInstanceFor(string name) instead.")]
        public static ILog GetInstanceForName(string name)
        {
            return GetInstanceFor(name);
        }

        [Obsolete("Use overloaded GetInstanceFor(string name) instead.")]
        public static ILog GetInstanceForException(string name)
        {
            return GetInstanceFor(name);
        }

        /// <summary>
        /// Provides a reference to the logging sinngleton instance.
        /// </summary>
        /// <returns><see cref="ILog"/> singleton instance.</returns>
        public static ILog GetInstance()
        {
            // This fast path takes no lock. It relies on both fields being volatile and on the
            // assignment order in the constructor.
            if (instance != null)
                return loggerInstance;
            
            lock (LockObject)
            {
                // The check is repeated under the lock so that only the first of several racing
                // threads constructs the instance.
                if (instance == null)
                {
                    instance = new GlobalLogger();
                }
            }
            return loggerInstance;
        }
    }
}
