/*
 * Builds daily, weekly and monthly groupings of projects created within the last 365 days. It
 * loads them in one repository call and buckets them in memory: by date over 30 days, by week
 * start over 140 days, and by month start over the whole year. Each bucket pairs its key date with
 * the projects mapped through ProjectDto.FromDomain.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.Core.SubDomain.Queries.Projects;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting;
using Portals.ObroLin.SharedKernel.Extensions;
using Portals.ObroLin.SharedKernel.Timing;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetProjectDataHandler : IQueryHandler<GetDataByCreationDateQuery<ProjectDto>, ResultOfDataSpread<ProjectDto>>
    {

        private readonly IRepository<Project> _repository;

        public GetProjectDataHandler(IRepository<Project> repository)
        {
            _repository = repository;
        }


        public async Task<ResultOfDataSpread<ProjectDto>> Handle(GetDataByCreationDateQuery<ProjectDto> request, CancellationToken cancellationToken)
        {
            // The year, month and twenty-week cutoffs all come from this one instant, so they stay
            // consistent with each other.
            DateTime now = Clock.Now;

            DateTime yearAgo = now.Subtract(TimeSpan.FromDays(365));
            DateTime monthAgo = now.Subtract(TimeSpan.FromDays(30));
            DateTime twentyWeeksAgo = now.Subtract(TimeSpan.FromDays(140));

            // Only this call reaches the repository. The windows below are subsets of this year,
            // so records older than 365 days never appear in any grouping.
            var projects = await _repository.GetAllAsync(ep => ep.CreationDate > yearAgo);


            var daily = projects.Where(u => u.CreationDate >= monthAgo)
                .GroupBy(u => u.CreationDate.Date)
                .Select(g => new DateListPair<ProjectDto>(g.Key, g.Select(ProjectDto.FromDomain)));

            // GetWeekStart gives every project in the same week one key. With 140 days the window
            // spans twenty weeks, plus a partial week at the oldest edge.
            var weekly = projects.Where(u => u.CreationDate >= twentyWeeksAgo)
                .GroupBy(u => u.CreationDate.GetWeekStart())
                .Select(g => new DateListPair<ProjectDto>(g.Key, g.Select(ProjectDto.FromDomain)));


            // The grouping is lazy, so it is recomputed each time Monthly is enumerated.
            var monthly = projects.GroupBy(u => u.CreationDate.GetMonthStart())
                .Select(g => new DateListPair<ProjectDto>(g.Key, g.Select(ProjectDto.FromDomain)));

            return new ResultOfDataSpread<ProjectDto>
            {
                Daily = daily,
                Monthly = monthly,
                Weekly = weekly
            };

        }
    }
}
