/*
 * Declares empty, parameterless generic query types for chart data per entity type; the
 * single-argument form fixes the result to AnalyticsChartDto.
 */
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetAnalyticsChartQuery<TEntity> : GetAnalyticsChartQuery<TEntity, AnalyticsChartDto> where TEntity : IEntity
    {

    }
    public class GetAnalyticsChartQuery<TEntity, TResult> : IQuery<TResult> where TEntity : IEntity
    {

    }

}
