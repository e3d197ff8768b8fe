/*
 * Answers the creation-date query for product quotes, loading in one repository call every quote
 * created in the last 365 days. The loaded list is grouped by day over the last 30 days, by week
 * start over the last 140 days and by month start over the full year, with each quote mapped
 * through ProductQuoteDto.FromDomain. Only periods that contain quotes get a DateListPair, and
 * every grouping is a deferred query over the same list.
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
using Portals.ObroLin.Core.ProductQuotes;
using System;
using Portals.ObroLin.Core.SubDomain.Queries.ProductQuotes;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetProductQuoteDataHandler : IQueryHandler<GetDataByCreationDateQuery<ProductQuoteDto>, ResultOfDataSpread<ProductQuoteDto>>
    {
        private readonly IRepository<ProductQuote> _repository;

        public GetProductQuoteDataHandler(IRepository<ProductQuote> repository)
        {
            _repository = repository;
        }

        public async Task<ResultOfDataSpread<ProductQuoteDto>> Handle(GetDataByCreationDateQuery<ProductQuoteDto> request, CancellationToken cancellationToken)
        {
           
            var now = Clock.Now;

            // The year cutoff is strict (greater than) while the month and twenty-week cutoffs are
            // inclusive, and all three keep Clock.Now's time of day, so the oldest day and month
            // buckets can be partial.
            var yearAgo = now.Subtract(TimeSpan.FromDays(365));
            var monthAgo = now.Subtract(TimeSpan.FromDays(30));
            var twentyWeeksAgo = now.Subtract(TimeSpan.FromDays(140));

            var result = await _repository.GetAllAsync(ep => ep.CreationDate > yearAgo);
            // Each spread regroups the full loaded list, so a quote from last week appears in the
            // daily, weekly and monthly spreads at once.
            return new ResultOfDataSpread<ProductQuoteDto>
            {
                Daily = result
                            .Where(u => u.CreationDate >= monthAgo)
                            .GroupBy(u => u.CreationDate.Date)
                            .Select(g => new DateListPair<ProductQuoteDto>(g.Key, g.Select(ProductQuoteDto.FromDomain))),
                Weekly = result.Where(u => u.CreationDate >= twentyWeeksAgo)
                            .GroupBy(u => u.CreationDate.GetWeekStart())
                            .Select(g => new DateListPair<ProductQuoteDto>(g.Key, g.Select(ProductQuoteDto.FromDomain))),
                Monthly = result.GroupBy(u => u.CreationDate.GetMonthStart())
                            .Select(g => new DateListPair<ProductQuoteDto>(g.Key, g.Select(ProductQuoteDto.FromDomain)))
            };
        }
    }
}
