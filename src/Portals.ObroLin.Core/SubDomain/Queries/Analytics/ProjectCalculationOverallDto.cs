/*
 * Pairs overall statistics for total savings and for new projects from project calculations.
 */
namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class ProjectCalculationOverallDto
    {

        public OverallStatsDto  TotalSavingsOverall { get; set; }
        
        public OverallStatsDto NewProjectsOverall { get; set; }
    }
}
