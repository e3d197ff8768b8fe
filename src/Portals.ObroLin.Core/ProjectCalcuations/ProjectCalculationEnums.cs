/*
 * Numeric codes for a project calculation's data types, property kinds, actors, status and section
 * ownership; each enum starts at 1, so 0 is not a named value.
 */
using System;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public enum DataType
    {
        Integer = 1,
        Float = 2,
        DropDown = 3,
    }

    public enum PropertyType
    {
        Prefilled = 1,
        Filled = 2,
        Calcuated = 3,
        Constant = 4,
        Formula = 5,
    }

    public enum ProjectCalculationActors
    {
        Creator = 1,
        Owner = 2,
        GC = 3,
        Factory = 4,
        Admin = 5,
        Artist = 6,
    }

    public enum ProjectCalculationStatus
    {
        Complete = 1,
        Draft = 2,
    }

    /// <summary>
    /// The unassigned members follow on, so ActorFilledByCreator is 2 and NoActor is 3.
    /// </summary>
    public enum SectionOwnership { ActorFilledByActor = 1, ActorFilledByCreator, NoActor }
}
