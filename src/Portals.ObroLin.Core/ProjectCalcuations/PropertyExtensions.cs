/*
 * Converts int or double Property values into nullable-typed ones, copying the value and keeping
 * the same blueprint, so sections can hold int? fields seeded by GetIntProperty.
 */
using System;
using System.Linq.Expressions;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public static class PropertyExtensions
    {
        public static Property<int?> Nullable(this Property<int> property)
            => new Property<int?>(property.Value, property.PropertyBluePrint);
        public static Property<double?> Nullable(this Property<double> property)
            => new Property<double?>(property.Value, property.PropertyBluePrint);
    }
}
