/*
 * Answers a parameterless query listing analytics reports: the handler loads every Report through
 * the repository, asks for newest creation date first, and maps each to a ReportDto. ReportDto has
 * two mapping paths, one for uploaded reports and one for work-in-progress reports, and each
 * leaves the other path's fields at their defaults.
 */
using System;
using Portals.ObroLin.Core.Analytics;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetAnalyticsReports : IQuery<IEnumerable<ReportDto>>
    {
    }

    public class ReportDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime UploadDate { get; set; }
        public TelroriaFile File { get; set; }
        public string IframeCode { get; set; }
        public string Src { get; set; }

        public static ReportDto FromDomain(Report report)
        {
            return new ReportDto
            {
                Id = report.Id,
                File = report.File,
                Name = report.Name,
                UploadDate = report.CreationDate
            };
        }
        /// <summary>
        /// Work-in-progress reports carry embed data instead of a file, so Name and File stay null
        /// here, while the Report overload leaves IframeCode and Src null.
        /// </summary>
        public static ReportDto FromDomain(WorkInProgressReport report)
        {
            return new ReportDto
            {
                Id = report.Id,
                UploadDate = report.CreationDate,
                IframeCode = report.IframeCode,
                Src = report.Src
            };
        }
    }

    internal class GetAnalyticsReportsQueryHandler : IQueryHandler<GetAnalyticsReports, IEnumerable<ReportDto>>
    {
        private readonly IRepository<Report> _reportsRepository;

        public GetAnalyticsReportsQueryHandler(IRepository<Report> reportsRepository)
        {
            _reportsRepository = reportsRepository;
        }

        /// <summary>
        /// The ReportDto.FromDomain method group binds to the Report overload because the
        /// repository yields Report items; the ordering comes from the SortingField handed to the
        /// repository, not from any sort here.
        /// </summary>
        public async Task<IEnumerable<ReportDto>> Handle(GetAnalyticsReports request, CancellationToken cancellationToken)
            => (await _reportsRepository
                .GetAllAsync(new[] {new SortingField(nameof(Report.CreationDate), SortDirection.Desc)}))
            .Select(ReportDto.FromDomain);
    }
}
