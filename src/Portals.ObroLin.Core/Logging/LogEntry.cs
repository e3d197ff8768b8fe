/*
 * Two persisted records fed by the logging pipeline: LogEntry holds one logger call as level,
 * category, event id, formatted message and exception text, and AutoHistoryEntry holds one
 * recorded change as kind, entity name, row id and changed text. Each stamps its own time from
 * Clock.Now when built through the public constructor, and every property is set only there.
 */
using System;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Timing;

namespace Portals.ObroLin.Core.Logging
{
    public class LogEntry : Entity, IAggregateRoot
    {
        public DateTime Date { get; private set; }
        public string Level { get; private set; }
        public string Category { get; private set; }
        public int EventId { get; private set; }
        public string Message { get; private set; }
        public string Exception { get; private set; }

        /// <summary>
        /// Leaves every property at its default and is reachable only from the class hierarchy.
        /// </summary>
        protected LogEntry() { }

        public LogEntry(string level, string category, int eventId, string message, string exception)
        {
            Date = Clock.Now;
            Level = level;
            Category = category;
            EventId = eventId;
            Message = message;
            Exception = exception;
        }
    }

    public class AutoHistoryEntry : Entity, IAggregateRoot
    {
        public DateTime Created { get; private set; }
        public ChangeKind Kind { get; private set; }
        public string EntityName { get; private set; }
        public string RowId { get; private set; }
        public string Changed { get; private set; }

        protected AutoHistoryEntry() { }

        public AutoHistoryEntry(ChangeKind kind, string entityName, string rowId, string changed)
        {
            Created = Clock.Now;
            Kind = kind;
            EntityName = entityName;
            RowId = rowId;
            Changed = changed;
        }
    }
}
