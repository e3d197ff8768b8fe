/*
 * Project lifecycle states; OnHold and Completed follow Active as 2 and 3.
 */
namespace Portals.ObroLin.Core.Projects
{
    public enum ProjectStatus { Active = 1, OnHold, Completed }
}
