/*
 * Defines two read queries over logging data, each with a handler. One returns log entries from
 * roughly the last day, and the other returns auto-history entries created within a time window
 * the caller gives. Each handler filters through its repository's GetAllAsync predicate.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Logging;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Timing;

namespace Portals.ObroLin.Core.SubDomain.Queries.Logging
{
    public class GetTodayLogsQuery : IQuery<IEnumerable<LogEntry>>
    {
    }

    public class GetAutoHistoryQuery : IQuery<IEnumerable<AutoHistoryEntry>>
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class GetLogsQueryHandler : IQueryHandler<GetTodayLogsQuery, IEnumerable<LogEntry>>
    {
        private readonly IRepository<LogEntry> repository;

        public GetLogsQueryHandler(IRepository<LogEntry> repository)
        {
            this.repository = repository;
        }

        public async Task<IEnumerable<LogEntry>> Handle(GetTodayLogsQuery request, CancellationToken cancellationToken)
        {
            // The window is a rolling 24 hours measured back from Clock.Now, not the calendar day.
            // At 09:00 it covers entries after 09:00 the previous day, and the strict comparison
            // leaves out an entry dated exactly at that instant.
            var yesterday = Clock.Now.AddDays(-1);
            
            return await repository.GetAllAsync(log => log.Date > yesterday);
        }
    }

    public class GetAutoHistoryQueryHandler : IQueryHandler<GetAutoHistoryQuery, IEnumerable<AutoHistoryEntry>>
    {
        private readonly IRepository<AutoHistoryEntry> repository;

        public GetAutoHistoryQueryHandler(IRepository<AutoHistoryEntry> repository)
        {
            this.repository = repository;
        }

        public async Task<IEnumerable<AutoHistoryEntry>> Handle(GetAutoHistoryQuery query, CancellationToken cancellationToken)
        {
            // Start is inclusive and End is exclusive, so back-to-back windows where one ends at
            // the next one's Start never return the same entry.
            return await repository.GetAllAsync(log => log.Created >= query.Start && log.Created < query.End);
        }
    }
}
