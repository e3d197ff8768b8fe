/*
 * Pairs the total-savings chart with the new-projects chart for project calculations.
 */
namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class ProjectCalculationChartsDto
    {

        public AnalyticsChartDto TotalSavingsChart { get; set; }

        public AnalyticsChartDto NewProjectsChart { get; set; }

    }
}
