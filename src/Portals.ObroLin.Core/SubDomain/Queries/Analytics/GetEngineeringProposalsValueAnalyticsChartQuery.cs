/*
 * Declares an empty query for engineering proposal value chart data that returns a plain sequence
 * of date-amount pairs.
 */
using System.Collections.Generic;
using Portals.ObroLin.Core.EngineeringProposals;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class GetEngineeringProposalsValueAnalyticsChartQuery : GetAnalyticsChartQuery<EngineeringProposal,
        IEnumerable<DateAmountPair>>
    {
        
    }
}
