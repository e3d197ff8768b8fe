/*
 * Groups the library's overall download and view statistics into one object.
 */
namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class LibraryOverallDto
    {

        public OverallStatsDto  DownloadsOverall { get; set; }
        
        public OverallStatsDto ViewsOverall { get; set; }
    }
}
