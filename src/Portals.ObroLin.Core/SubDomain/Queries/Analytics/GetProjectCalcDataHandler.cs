/*
 * Answers the creation-date query for project calculations with one repository fetch of everything
 * created in the last 365 days. It then groups those records in memory three ways: by calendar day
 * over the last 30 days, by week start over the last 140 days, and by month start over the whole
 * fetched year. Each group becomes a DateListPair of its key date and its calculations mapped
 * through MiniProjectCalculationDto.FromDomain.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.SubDomain.Queries.ProjectCalculations;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting;
using Portals.ObroLin.SharedKernel.Extensions;
using Portals.ObroLin.SharedKernel.Timing;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetProjectCalcDataHandler : IQueryHandler<GetDataByCreationDateQuery<MiniProjectCalculationDto>, ResultOfDataSpread<MiniProjectCalculationDto>>
    {

        private readonly IRepository<ProjectCalculation> _repository;

        public GetProjectCalcDataHandler(IRepository<ProjectCalculation> repository)
        {
            _repository = repository;
        }


        public async Task<ResultOfDataSpread<MiniProjectCalculationDto>> Handle(GetDataByCreationDateQuery<MiniProjectCalculationDto> request, CancellationToken cancellationToken)
        {
            // Every cutoff is derived from this single Clock.Now reading, so the three windows
            // share one reference instant.
            DateTime now = Clock.Now;

            DateTime yearAgo = now.Subtract(TimeSpan.FromDays(365));
            DateTime monthAgo = now.Subtract(TimeSpan.FromDays(30));
            DateTime twentyWeeksAgo = now.Subtract(TimeSpan.FromDays(140));

            // This filter is strict (>), while the windows below use >=. Because every cutoff
            // keeps the time of day, the oldest group in each window is partial: if now is 10:00,
            // the earliest daily group holds only items created after 10:00 thirty days ago.
            var calculations = await _repository.GetAllAsync(ep => ep.CreationDate > yearAgo);


            // These LINQ chains are deferred, so grouping and DTO mapping run whenever the caller
            // enumerates Daily, Weekly or Monthly, and again on each enumeration.
            var daily = calculations.Where(u => u.CreationDate >= monthAgo)
                .GroupBy(u => u.CreationDate.Date)
                .Select(g => new DateListPair<MiniProjectCalculationDto>(g.Key, g.Select(MiniProjectCalculationDto.FromDomain)));

            var weekly = calculations.Where(u => u.CreationDate >= twentyWeeksAgo)
                .GroupBy(u => u.CreationDate.GetWeekStart())
                .Select(g => new DateListPair<MiniProjectCalculationDto>(g.Key, g.Select(MiniProjectCalculationDto.FromDomain)));


            // Monthly applies no extra filter and covers the whole fetched year, so its first
            // month usually holds only part of that month.
            var monthly = calculations.GroupBy(u => u.CreationDate.GetMonthStart())
                .Select(g => new DateListPair<MiniProjectCalculationDto>(g.Key, g.Select(MiniProjectCalculationDto.FromDomain)));

            return new ResultOfDataSpread<MiniProjectCalculationDto>
            {
                Daily = daily,
                Monthly = monthly,
                Weekly = weekly
            };

        }
    }
}
