/*
 * Queues log messages from callers and has one long-running background loop drain the queue every
 * _interval milliseconds, appending each batch to a per-day file in the log directory. Add only
 * enqueues. The loop does all file I/O. Dispose cancels the shared token source and blocks until
 * the loop has written whatever was still queued.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NorleZo.Common.Logging
{
    [Obsolete]
    internal class LogFileAppender : IDisposable
    {
        private readonly int _interval;
        private readonly string _logDirectory;

        /// <summary>
        /// Shared by producers calling Add and the single background loop, so it must stay a
        /// concurrent collection.
        /// </summary>
        private readonly ConcurrentQueue<LogMessage<string>> _logQueue =
            new ConcurrentQueue<LogMessage<string>>();

        private readonly Task _logTask;
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        internal LogFileAppender(string directory, int interval)
        {
            if (interval <= 0)
            {
                throw new ArgumentException("Invalid logging interval");
            }

            _interval = interval;

            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentNullException("directory");
            }

            _logDirectory = directory;

            Directory.CreateDirectory(directory);

            // StartNew with an async delegate yields a Task<Task>; Unwrap returns the task for the
            // whole loop, so Dispose waits for completion and not just the first await.
            _logTask = Task.Factory.StartNew(_LogToFile, null, TaskCreationOptions.LongRunning).Unwrap();
        }

        internal void Add(LogMessage<string> item)
        {
            // Once cancellation is requested, new messages are dropped silently.
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                _logQueue.Enqueue(item);
            }
        }

        private async Task _LogToFile(object state)
        {
            // Keeps looping after cancellation while messages remain, so anything enqueued before
            // Dispose is still written.
            while (!_cancellationTokenSource.IsCancellationRequested || _logQueue.Count > 0)
            {
                var messages = new List<LogMessage<string>>();
                LogMessage<string> message;
                while (_logQueue.TryDequeue(out message))
                {
                    messages.Add(message);
                }

                if (messages.Count > 0)
                {
                    await WriteToFile(messages);
                }

                // On cancellation Task.Delay ends canceled; the empty continuation absorbs that so
                // the loop just rechecks its condition.
                await Task.Delay(_interval, _cancellationTokenSource.Token)
                    .ContinueWith(tsk => { });
            }
        }

        private async Task WriteToFile(List<LogMessage<string>> items)
        {
            try
            {
                // The whole batch goes to the file named after the first message's day, so a batch
                // spanning midnight lands in the earlier day's file.
                var logFilePath = _CreateLogFilePath(items.First().Timestamp);

                using var streamWriter = File.AppendText(logFilePath);
                foreach (var itm in items)
                {
                    await streamWriter.WriteLineAsync(itm.ToString());
                }
            }
            catch
            {
                // ignored
            }
        }

        private string _CreateLogFilePath(DateTime timestamp)
            => Path.Combine(_logDirectory, $"log_{timestamp.ToString("yyyyMMdd")}.log");

        public void Dispose()
        {
            _cancellationTokenSource.Cancel();
            _logTask.Wait();
        }
    }
}
