/*
 * Builds chart data from audited entities. The generic handler counts entities created in the last
 * 365 days per week start, per month start and per day. The engineering proposal handler sums fees
 * per month for the current month and the eleven before it, then passes the result and the current
 * month start to AnalyticsChartDto.FillMonthlyGaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Extensions;
using Portals.ObroLin.SharedKernel.Timing;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    internal class GetAnalyticsChartQueryHandler<TEntity> : IQueryHandler<GetAnalyticsChartQuery<TEntity>, AnalyticsChartDto>
        where TEntity : class, IEntity, IHaveAudits
    {
        private readonly IRepository<TEntity> _repository;

        public GetAnalyticsChartQueryHandler(IRepository<TEntity> repository)
        {
            _repository = repository;
        }

        public async Task<AnalyticsChartDto> Handle(GetAnalyticsChartQuery<TEntity> request, CancellationToken cancellationToken)
        {
            var yearAgo = Clock.Now.Subtract(TimeSpan.FromDays(365));
            // The comparison is strict, so an entity created exactly 365 days ago is left out; the
            // filter is handed to the repository rather than applied here.
            var entities = (await _repository.GetAllAsync(e => e.CreationDate > yearAgo)).ToList();

            // The arguments go weekly, monthly, daily; periods without entities are simply absent,
            // because no gaps are filled here.
            return new AnalyticsChartDto(
                Count(entities, e => e.CreationDate.GetWeekStart()),
                Count(entities, e => e.CreationDate.GetMonthStart()),
                Count(entities, e => e.CreationDate.Date));
        }

        private static IEnumerable<DateAmountPair> Count(IEnumerable<TEntity> entities, Func<TEntity, DateTime> period)
        {
            return entities.GroupBy(period).Select(g => new DateAmountPair(g.Key, g.Count())).ToList();
        }
    }

    internal class GetEngineeringProposalsValueAnalyticsChartQueryHandler : IQueryHandler<GetEngineeringProposalsValueAnalyticsChartQuery, IEnumerable<DateAmountPair>>
    {
        private readonly IRepository<EngineeringProposal> _repository;

        public GetEngineeringProposalsValueAnalyticsChartQueryHandler(IRepository<EngineeringProposal> repository)
        {
            _repository = repository;
        }

        public async Task<IEnumerable<DateAmountPair>> Handle(GetEngineeringProposalsValueAnalyticsChartQuery request, CancellationToken cancellationToken)
        {
            var startOfMonth = Clock.Today.GetMonthStart();
            // If startOfMonth is the first of month M, firstMonth is the first of month M minus
            // 11, so twelve months are included.
            var firstMonth = startOfMonth.AddMonths(-11);
            var proposals = await _repository.GetAllAsync(ep => ep.CreationDate >= firstMonth);

            // The int cast truncates each monthly total, so a sum of 1234.9 becomes 1234.
            var monthly = proposals.GroupBy(ep => ep.CreationDate.GetMonthStart())
                .Select(g => new DateAmountPair(g.Key, (int)g.Sum(ep => ep.EngineeringFee)))
                .ToList();

            return AnalyticsChartDto.FillMonthlyGaps(monthly, startOfMonth).ToList();
        }
    }
}
