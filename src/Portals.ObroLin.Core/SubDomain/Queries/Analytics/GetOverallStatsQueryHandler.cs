/*
 * Counts creations of any audited entity type: how many were created today, how many exist in
 * total, and which single day saw the most. Every entity is loaded from the repository into one
 * in-memory list, and all three figures are computed from that list.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Timing;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    internal class GetOverallStatsQueryHandler<TEntity> : IQueryHandler<GetOverallStatsQuery<TEntity>, OverallStatsDto>
        where TEntity : class, IEntity, IHaveAudits
    {
        private readonly IRepository<TEntity> _repository;

        public GetOverallStatsQueryHandler(IRepository<TEntity> repository)
        {
            _repository = repository;
        }

        public async Task<OverallStatsDto> Handle(GetOverallStatsQuery<TEntity> request, CancellationToken cancellationToken)
        {
            var entities = (await _repository.GetAllAsync()).ToList();
            var today = Clock.Today;

            // BestEver groups by calendar day and takes the largest group, breaking ties on the
            // earlier date: days with 3, 3 and 1 creations give the first of the two 3-count days.
            // With no entities, FirstOrDefault yields its default.
            return new OverallStatsDto
            {
                Today = entities.Count(e => e.CreationDate.Date == today),
                AllTime = entities.Count,
                BestEver = entities.GroupBy(e => e.CreationDate.Date)
                    .OrderByDescending(g => g.Count())
                    .ThenBy(g => g.Key)
                    .Select(g => new DateAmountPair(g.Key, g.Count()))
                    .FirstOrDefault()
            };
        }
    }
}
