/*
 * Groups the library's downloads chart and views chart into one response object.
 */
namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class LibraryChartsDto
    {

        public AnalyticsChartDto DownloadsChart { get; set; }
        
        public AnalyticsChartDto ViewsChart { get; set; }
    }
}
