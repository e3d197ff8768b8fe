/*
 * Defines a query with no parameters for work-in-progress reports and its handler. The handler
 * fetches all reports sorted by CreationDate, newest first, and maps each one to a ReportDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Analytics;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    /// <summary>
    /// Has no fields, so the handler applies no filter or paging.
    /// </summary>
    public class GetWorkInProgressReportsQuery : IQuery<IEnumerable<ReportDto>>
    {
    }

    class GetWorkInProgressReportsQueryHandler : IQueryHandler<GetWorkInProgressReportsQuery, IEnumerable<ReportDto>>
    {
        private readonly IRepository<WorkInProgressReport> _reportsRepository;

        public GetWorkInProgressReportsQueryHandler(IRepository<WorkInProgressReport> reportsRepository)
        {
            _reportsRepository = reportsRepository;
        }
        public async Task<IEnumerable<ReportDto>> Handle(GetWorkInProgressReportsQuery request, CancellationToken cancellationToken)
        {
            // nameof keeps the sort field's string in step if the CreationDate property is
            // renamed.
            var result = await _reportsRepository.GetAllAsync(new SortingField(nameof(WorkInProgressReport.CreationDate), SortDirection.Desc));

            // The Select is deferred, so FromDomain runs when the caller enumerates the result.
            return result.Select(ReportDto.FromDomain);
        }
    }
}
