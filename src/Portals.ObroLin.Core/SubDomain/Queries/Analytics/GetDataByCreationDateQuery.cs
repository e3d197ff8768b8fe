/*
 * Declares an empty query asking for items of TResult grouped by creation date into daily, weekly
 * and monthly spreads.
 */
using Portals.ObroLin.Core.SubDomain.Queries.EngineeringProposals;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetDataByCreationDateQuery<TResult> : IQuery<ResultOfDataSpread<TResult>> where TResult : class
    {

    }

}
