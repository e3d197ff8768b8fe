/*
 * Pairs the project value chart with the new-projects chart in one object.
 */
namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class ProjectChartsDto
    {

        public AnalyticsChartDto ValueChart { get; set; }

        public AnalyticsChartDto NewProjectsChart { get; set; }

    }
}
