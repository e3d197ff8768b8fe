/*
 * Keeps view or download tallies for one project, linked through ProjectId.
 */
using Portals.ObroLin.Core.Projects;
using System;

namespace Portals.ObroLin.Core.Analytics
{
    public class ProjectViews : EntityViews
    {
        public Guid ProjectId { get; set; }
        public virtual Project Project { get; set; }
    }
}
