/*
 * Buffers log entries and auto-history entries in two separate thread-safe queues, so any thread
 * can enqueue while a consumer drains each queue in bulk. Both enqueue methods stamp the same time
 * field, so IdleTime reports how long it has been since the last entry of either kind.
 */
using Portals.ObroLin.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Portals.ObroLin.SharedKernel.Timing;

namespace Portals.ObroLin.Core.Logging
{
    public interface ILogsQueue
    {
        int LogsCount { get; }

        int AutoHistoryCount { get; }

        TimeSpan IdleTime { get; }

        LogEntry[] DequeueAllLogEntries();

        void EnqueueLogEntry(LogEntry log);

        AutoHistoryEntry[] DequeueAllAutoHistoryEntries();

        void EnqueueAutoHistoryEntry(AutoHistoryEntry log);
    }

    public class LogsQueue : ILogsQueue
    {
        private readonly ConcurrentQueue<LogEntry> _logEntries = new ConcurrentQueue<LogEntry>();
        private readonly ConcurrentQueue<AutoHistoryEntry> _autoHistoryEntries = new ConcurrentQueue<AutoHistoryEntry>();
        /// <summary>
        /// Set at construction, so IdleTime counts from creation until the first enqueue.
        /// </summary>
        private DateTime _lastEnqueued = Clock.Now;

        public int LogsCount => _logEntries.Count;

        public int AutoHistoryCount => _autoHistoryEntries.Count;

        /// <summary>
        /// For example, if the last entry was added 5 seconds ago, this returns 5 seconds.
        /// </summary>
        public TimeSpan IdleTime => Clock.Now - _lastEnqueued;

        public LogEntry[] DequeueAllLogEntries() => DequeueAll(_logEntries);

        public void EnqueueLogEntry(LogEntry log)
        {
            _logEntries.Enqueue(log);
            _lastEnqueued = Clock.Now;
        }

        public AutoHistoryEntry[] DequeueAllAutoHistoryEntries() => DequeueAll(_autoHistoryEntries);

        public void EnqueueAutoHistoryEntry(AutoHistoryEntry log)
        {
            _autoHistoryEntries.Enqueue(log);
            _lastEnqueued = Clock.Now;
        }

        /// <summary>
        /// Drains until TryDequeue fails, so entries added during the drain may be included; an
        /// empty queue yields an empty array.
        /// </summary>
        private static T[] DequeueAll<T>(ConcurrentQueue<T> queue)
        {
            var entries = new List<T>();
            while (queue.TryDequeue(out var entry))
            {
                entries.Add(entry);
            }
            return entries.ToArray();
        }
    }
}
