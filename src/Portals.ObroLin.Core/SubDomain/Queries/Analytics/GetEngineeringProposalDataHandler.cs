/*
 * Answers the creation-date query for engineering proposals with one repository call that loads
 * proposals created within the last 365 days. That single list is then grouped three ways: by
 * calendar day for the last 30 days, by week start for the last 140 days, and by month start
 * across the whole year, with each proposal mapped to EngineeringProposalDto. Periods with no
 * proposals produce no group, so the caller sees only the periods that have data. The groupings
 * are deferred and rerun over the loaded list whenever enumerated.
 */
using MediatR;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.Core.SubDomain.Queries.EngineeringProposals;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Extensions;
using Portals.ObroLin.SharedKernel.Timing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetEngineeringProposalDataHandler : IQueryHandler<GetDataByCreationDateQuery<EngineeringProposalDto>, ResultOfDataSpread<EngineeringProposalDto>>
    {
        private readonly IRepository<EngineeringProposal> _repository;

        public GetEngineeringProposalDataHandler(IRepository<EngineeringProposal> repository)
        {
            _repository = repository;
        }

        public async Task<ResultOfDataSpread<EngineeringProposalDto>> Handle(GetDataByCreationDateQuery<EngineeringProposalDto> request, CancellationToken cancellationToken)
        {
            
            var now = Clock.Now;

            // The cutoffs keep the time of day from Clock.Now, so the oldest day in the daily
            // spread is only partly covered, e.g. at mid-afternoon it counts only proposals from
            // that afternoon onward.
            var yearAgo = now.Subtract(TimeSpan.FromDays(365));
            var monthAgo = now.Subtract(TimeSpan.FromDays(30));
            var twentyWeeksAgo = now.Subtract(TimeSpan.FromDays(140));

            var result = await _repository.GetAllAsync(ep => ep.CreationDate > yearAgo);
            // Monthly has no filter beyond the year cutoff, so its earliest month is usually
            // partial; 140 days is exactly 20 weeks, matching the weekly window.
            return new ResultOfDataSpread<EngineeringProposalDto>
            {
                Daily = result
                    .Where(u => u.CreationDate >= monthAgo)
                    .GroupBy(u => u.CreationDate.Date)
                    .Select(g => new DateListPair<EngineeringProposalDto>(g.Key, g.Select(EngineeringProposalDto.FromDomain))),
                Weekly = result.Where(u => u.CreationDate >= twentyWeeksAgo)
                            .GroupBy(u => u.CreationDate.GetWeekStart())
                            .Select(g => new DateListPair<EngineeringProposalDto>(g.Key, g.Select(EngineeringProposalDto.FromDomain))),
                Monthly = result.GroupBy(u => u.CreationDate.GetMonthStart())
                            .Select(g => new DateListPair<EngineeringProposalDto>(g.Key, g.Select(EngineeringProposalDto.FromDomain))),
            };
        }
    }
}
