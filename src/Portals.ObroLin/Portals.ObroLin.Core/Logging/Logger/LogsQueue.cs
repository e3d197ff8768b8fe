using Portals.ObroLin.Core;
using System;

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
}
