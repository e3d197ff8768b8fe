/*
 * Holds the overall statistics for project value and for new projects together.
 */
namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class ProjectOverallDto
    {

        public OverallStatsDto  ValueOverall { get; set; }
        
        public OverallStatsDto NewProjectsOverall { get; set; }
    }
}
