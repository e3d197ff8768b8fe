/*
 * Summarises one metric as its best-ever date and amount, today's count and the all-time total.
 */
namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class OverallStatsDto
    {
        public DateAmountPair BestEver { get; set; }

        public int Today { get; set; }

        public int AllTime { get; set; }
    }
}
