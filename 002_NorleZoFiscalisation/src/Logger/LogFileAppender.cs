/*
 * Buffers log entries in a concurrent queue and writes them from one long-running background loop.
 * Each interval, the loop drains the queue and appends the batch to a file for that day. Add stops
 * taking entries once Dispose cancels the token, and Dispose waits for what is left to be written.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Logger
{
    internal class LogFileAppender : IDisposable
    {
        private readonly ConcurrentQueue<LogMessage<string>> _logQueue = new ConcurrentQueue<LogMessage<string>>();
        private readonly Task _logTask;

        private readonly int _interval = default(int);
        private readonly string _logDirectory = default(string);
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
                throw new ArgumentNullException(nameof(directory));
            }

            _logDirectory = directory;

            Directory.CreateDirectory(directory);

            // The delegate is async, so StartNew yields a Task of Task; Unwrap makes _logTask
            // complete only when the loop ends.
            _logTask = Task.Factory.StartNew(_LogToFile, null, TaskCreationOptions.LongRunning).Unwrap();
        }

        internal void Add(LogMessage<string> item)
        {
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                _logQueue.Enqueue(item);
            }
        }

        private async Task _LogToFile(object state)
        {
            // After cancellation the loop keeps running until the queue is empty, so entries added
            // before Dispose still reach the file.
            while (!_cancellationTokenSource.IsCancellationRequested || _logQueue.Count > 0)
            {
                var logsToWrite = new List<LogMessage<string>>();
                while (_logQueue.TryDequeue(out var item))
                {
                    logsToWrite.Add(item);
                }

                if (logsToWrite.Count > 0)
                {
                    await WriteToFile(logsToWrite);
                }
                // The interval is in milliseconds; the empty continuation absorbs the delay's
                // cancellation, so Dispose wakes the loop at once instead of making it throw.
                await Task.Delay(_interval, _cancellationTokenSource.Token).ContinueWith(tsk => { });
            }
        }

        private async Task WriteToFile(List<LogMessage<string>> items)
        {
            try
            {
                // The whole batch goes to the file named for its first entry's date, so later
                // entries in a batch that crosses midnight land in the previous day's file. Any
                // write error drops the batch.
                var logfilePath = _CreateLogFilePath(items.First().Timestamp);
                using (var streamWriter = File.AppendText(logfilePath))
                {
                    foreach (var entry in items)
                    {
                        await streamWriter.WriteLineAsync(entry.ToString());
                    }
                }
            }
            catch
            {

            }
        }

        private string _CreateLogFilePath(DateTime timestamp)
        {
            return Path.Combine(_logDirectory, $"log_{timestamp.ToString("yyyyMMdd")}.log");
        }

        public void Dispose()
        {
            _cancellationTokenSource.Cancel();
            _logTask.Wait();
        }
    }
}
