using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace Dorbevio.API.Tracing.Logging
{
    /// <summary>
    /// Worker Thread to execute logging statements.
    /// </summary>
    [Export(typeof(LogWorker))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class LogWorker
    {
        /// <summary>
        /// Logging Work.
        /// </summary>
        private readonly BlockingCollection<LogData> logDataList;

        /// <summary>
        /// Logging Cancellation.
        /// </summary>
        private readonly CancellationTokenSource workerCancellationTokenSource;

        /// <summary>
        /// Cancellation.
        /// </summary>
        private bool shutdownRequested;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal LogWorker()
        {
            // Shared: there is one worker and one queue per container. The constructor starts a
            // background task that consumes the queue until the token is cancelled.
            workerCancellationTokenSource = new CancellationTokenSource();

            // Unbounded...
            logDataList = new BlockingCollection<LogData>();

            shutdownRequested = false;

            CancellationToken ct = workerCancellationTokenSource.Token;

            TaskFactory workFactory = new TaskFactory();
            // StartNew without LongRunning runs the task on a thread-pool thread, which Take keeps
            // blocked while the queue is empty.
            workFactory.StartNew(() => Work(logDataList, ct));
        }

        /// <summary>
        /// External calls can use this method to add log data to the processing pipeline
        /// </summary>
        /// <param name="logData">input</param>
        internal void AddLogData(LogData logData)
        {
            // The queue is unbounded, so Add does not wait for the writer. The queue grows
            // whenever log4net is slower than the callers.
            logDataList.Add(logData);
        }

        /// <summary>
        /// Cancelling makes the blocked Take throw, and Work then returns. Entries still queued are
        /// never written.
        /// </summary>
        internal void Abort()
        {
            try
            {
                if (workerCancellationTokenSource != null)
                    workerCancellationTokenSource.Cancel();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Waits until the queued log data has been processed or the given number of iterations has passed.
        /// </summary>
        /// <param name="waitIterations">number of iterations to do before shutdown returns</param>
        /// <returns>true if shut down gracefully</returns>
        internal bool Shutdown(int waitIterations)
        {
            // The queue is polled once per second, so waitIterations is roughly the maximum wait
            // in seconds, and 0 returns false immediately. A count of zero means the last entry
            // was taken, not necessarily that it has finished writing.
            shutdownRequested = true;

            for (int i = 0; i < waitIterations; ++i)
            {
                if (logDataList.Count <= 0)
                    return true;
                Thread.Sleep(1000);
            }

            return false;
        }

        /// <summary>
        /// Runs the main logic and is used to dequeue and process log data in the queue.
        /// </summary>
        /// <param name="workingQueue">Dequeue from this collection.</param>
        /// <param name="cancellationToken">notified for termination.</param>
        protected void Work(BlockingCollection<LogData> workingQueue, CancellationToken cancellationToken)
        {
            if (workingQueue == null)
                return;

            while (!cancellationToken.IsCancellationRequested)
            {
                LogData logData = null;

                // Errors from a single entry, such as a null Log, are swallowed so the loop keeps
                // running.
                try
                {
                    // Taking with the token is what lets Abort wake the loop.
                    logData = workingQueue.Take(cancellationToken);
                    Write(logData);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Write the log message to a log, ideally in a wait-free way.
        /// </summary>
        /// <param name="logData">input</param>
        protected void Write(LogData logData)
        {
            string line = logData.Line;
            log4net.ILog log = logData.Log;
            LogLevel logLevel = logData.LogLevel;

            // Level values outside these four cases are dropped without a write.
            switch (logLevel)
            {
                case LogLevel.Info:
                    log.Info(line);
                    break;
                case LogLevel.Debug:
                    log.Debug(line);
                    break;
                case LogLevel.Error:
                    log.Error(line);
                    break;
                case LogLevel.Fatal:
                    log.Fatal(line);
                    break;
            }
        }
    }
}
