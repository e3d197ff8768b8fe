/*
 * Logging provider whose loggers never write to storage themselves: each accepted call becomes a
 * LogEntry on the shared queue, which LogQueueCleaner saves later. Every logger from one provider
 * shares that provider's queue.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Portals.ObroLin.Core.Logging
{
    public class ObroLinLogProvider : ILoggerProvider
    {
        private readonly ILogsQueue _logsQueue;

        public ObroLinLogProvider(ILogsQueue logsQueue)
        {
            _logsQueue = logsQueue;
        }

        public ILogger CreateLogger(string categoryName) => new ObroLinLogger(categoryName, _logsQueue);

        public void Dispose()
        {
        }

        private class ObroLinLogger : ILogger
        {
            private readonly string _categoryName;
            private readonly ILogsQueue _logsQueue;

            public ObroLinLogger(string categoryName, ILogsQueue logsQueue)
            {
                _categoryName = categoryName;
                _logsQueue = logsQueue;
            }

            /// <summary>
            /// Scopes are not supported, and callers get null back.
            /// </summary>
            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                if (IsEnabled(logLevel))
                {
                    // The message is formatted at once, the exception is kept as its full ToString
                    // text or null when there is none, and the level is stored as the enum name,
                    // such as Warning.
                    _logsQueue.EnqueueLogEntry(new LogEntry(logLevel.ToString(), _categoryName, eventId.Id, formatter(state, exception), exception?.ToString()));
                }
            }
        }
    }
}
