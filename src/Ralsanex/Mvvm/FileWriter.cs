/*
 * Buffers log lines in memory and appends them to timestamped files on a timer thread. Rotation
 * starts a new file once the current one is missing or at least 10 MB, and cleanup keeps the
 * newest ten. Write fills one of two lists under _sync, while the timer callback flips the active
 * index and drains the other list. This lets new entries keep arriving while a batch is being
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Ralsanex.Mvvm {
    /// <summary>
    /// Log writer that writes log output to rotating log files.
    /// </summary>
    public class FileWriter : ILogWriter {
        /// <summary>
        /// Delay in milliseconds before the timer fires after a message arrives.
        /// </summary>
        private const int TimerResetValue = 200;
        /// <summary>
        /// Queue length below which each new message pushes the timer back; it is also the number
        /// of callbacks skipped between file checks.
        /// </summary>
        private const int TimerResetThreshold = 5;
        private const int MaxFileSize = 10 * 1024 * 1024; // 10MB
        private const int MaxFiles = 10;

        private readonly string _filePath;
        private readonly string _delimiter;
        private readonly string _fileHeader;
        private readonly LogLevel _minLogLevel;
        private readonly Timer _writeTimer;
        private readonly string _fileNameFormat;
        private readonly string _fileNameWildCard;
        private string _fileName;

        /// <summary>
        /// Two buffers, indexed by activeQueue, that Write and the drain loop swap between.
        /// </summary>
        private List<string>[] _messageQueues;
        private int activeQueue;

        /// <summary>
        /// True while no drain is running; only then does Write reschedule the timer.
        /// </summary>
        private bool callBackIdle;
        private int _refreshInterval;

        object _sync = new object();

        public FileWriter(string fullFileName, string delimiter, LogLevel minLogLevel) {
            _filePath = Path.GetDirectoryName(fullFileName);
            // For a file named app.log this yields the pattern app-{0}.log, and the wildcard
            // becomes app-*.log.
            _fileNameFormat = $"{Path.GetFileNameWithoutExtension(fullFileName)}-{{0}}{Path.GetExtension(fullFileName)}";
            _fileNameWildCard = string.Format(_fileNameFormat, "*");
            _fileName = BuildFileName();
            _delimiter = delimiter;
            _fileHeader = string.Join(_delimiter, "TimeStamp", "Level", "Category", "Tag", "Message");
            _minLogLevel = minLogLevel;

            _messageQueues = new List<string>[2] { new List<string>(), new List<string>()};
            // The timer is created disabled and is first armed by Write.
            _writeTimer = new Timer(writeCallback, null, -1, -1);
            callBackIdle = true;
        }

        private string BuildFileName() {
            return Path.Combine(_filePath, string.Format(_fileNameFormat, DateTime.Now.ToString("yyyyMMdd-HHmmss")));
        }

        public void Write(LogLevel logLevel, string category, string tag,
                                string message) {
            if (logLevel < _minLogLevel) {
                return;
            }

            var timeStamp = DateTime.UtcNow.ToString("o");

            //  Queue the message
            lock (_sync) {
                List<string> messageQueue = _messageQueues[activeQueue];

                messageQueue.Add(String.Join(_delimiter, timeStamp, logLevel, category, tag, message));

                // Messages 1 to 4 each reschedule the timer to 200 ms after their arrival. From
                // the fifth message on, the schedule is left alone, so a burst is flushed at the
                // last set time.
                if (callBackIdle) {
                    if (messageQueue.Count < TimerResetThreshold)
                        // delay the writer until the threshold is queued
                        _writeTimer.Change(TimerResetValue, Timeout.Infinite);
                }
            }
        }

        void writeCallback(object state) {
            lock (_sync) {
                // Setting this to false stops Write from rescheduling the timer while the queues
                // drain.
                callBackIdle = false;
            }

            try {
                InitFile();
            } catch (IOException) {
                // the log file could not be created or rotated
            } catch (UnauthorizedAccessException) {
                // the log file could not be created or rotated
            }

            // The loop ends only when a flip leaves the newly active list empty. Messages that
            // arrive during a write are therefore picked up in the same callback.
            while (true) {
                List<string> messageQueue = _messageQueues[activeQueue];

                lock (_sync) {
                    // see if we're done
                    if (messageQueue.Count == 0) {
                        callBackIdle = true;
                        break;
                    }

                    //  Flip Queues
                    activeQueue = (activeQueue + 1) % _messageQueues.Length;
                }


                // handle any messages that were queued to active list, now inactive
                try {
                    using (StreamWriter w = File.AppendText(_fileName))
                        foreach (var message in messageQueue) {
                            w.WriteLine(message);
                        }
                } catch (IOException) {
                    // the log file could not be written; this batch is dropped
                } catch (UnauthorizedAccessException) {
                    // the log file could not be written; this batch is dropped
                }

                // Clearing the drained list leaves it empty for when it becomes the active list
                // again.
                messageQueue.Clear();
            }
        }

        private void InitFile() {
            // The full check runs on the first callback and then on every sixth one (1, 7, 13, and
            // so on).
            if (_refreshInterval > 0) {
                _refreshInterval--;
                return;
            }

            _refreshInterval = TimerResetThreshold;

            var fileInfo = new FileInfo(_fileName);

            // A new file is created with the header line, but only after a check that finds the
            // current file missing or at least 10 MB.
            if (!fileInfo.Exists || fileInfo.Length >= MaxFileSize) {
                _fileName = BuildFileName();

                using (StreamWriter w = File.CreateText(_fileName)) {
                    w.WriteLine(_fileHeader);
                }
            }

            var files = new DirectoryInfo(_filePath).GetFiles(_fileNameWildCard).OrderBy(f => f.CreationTime).ToArray();

            // Deletes the oldest files by creation time beyond ten matches; for example, 13
            // matching files delete indices 0 to 2.
            for (int index = 0, length = files.Length; index < length - MaxFiles; index++) {
                files[index].Delete();
            }
        }
    }
}
