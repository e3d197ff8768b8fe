/*
 * Declares empty generic overall-stats query types per entity type; the single-argument form fixes
 * the result type to OverallStatsDto.
 */
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetOverallStatsQuery<TEntity> : GetOverallStatsQuery<TEntity, OverallStatsDto> where TEntity : IEntity
    {
    }
    public class GetOverallStatsQuery<TEntity, TResult> : IQuery<TResult> where TEntity : IEntity
    {
    }
}
