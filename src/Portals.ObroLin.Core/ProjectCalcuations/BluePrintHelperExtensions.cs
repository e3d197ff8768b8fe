/*
 * Finds a blueprint by name in a sequence, returning the first match, or null when no name is
 * equal.
 */
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public static class BluePrintHelperExtensions
    {
        public static PropertyBluePrint Find(this IEnumerable<PropertyBluePrint> propertyBluePrints, string name) =>
            propertyBluePrints.FirstOrDefault(p => p.Name == name);
    }
}
