/*
 * Holds one typed value tied to its blueprint, along with when it was last set and by which actor.
 * Outside code cannot change an instance, because Update returns a new one. GetValues passes the
 * value, blueprint, timestamp and actor to the ValueObject base.
 */
using Portals.ObroLin.SharedKernel.Domain.ValueObjects;
using System;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class Property<T> : ValueObject
    {
        public virtual PropertyBluePrint PropertyBluePrint { get; private set; }
        public T Value { get; private set; }
        public DateTime UpdatedAt { get; private set; }
        public ProjectCalculationActors UpdatedBy { get; private set; }
        protected Property()
        {

        }

        public Property(T value, PropertyBluePrint propertyBluePrint)
        {
            Value = value;
            PropertyBluePrint = propertyBluePrint;
            UpdatedAt = DateTime.Now;
            UpdatedBy = ProjectCalculationActors.Artist;
        }
        /// <summary>
        /// Value is left at default(T), for example null for string or 0 for int.
        /// </summary>
        public static Property<T> Empty(PropertyBluePrint propertyBluePrint)
        {
            return new Property<T>
            {
                UpdatedAt = DateTime.Now,
                UpdatedBy = ProjectCalculationActors.Artist,
                PropertyBluePrint = propertyBluePrint,

            };
        }
        public Property<T> Update(T value, ProjectCalculationActors updatedBy)
        {
            // When the value is unchanged, the same instance comes back with its old timestamp and
            // actor, even if updatedBy is different.
            if (object.Equals(Value, value)) return this;
            // The object initializer runs after the constructor, so updatedBy replaces the Artist
            // actor that the constructor sets.
            return new Property<T>(value, PropertyBluePrint)
            {
                UpdatedAt = DateTime.Now,
                UpdatedBy = updatedBy
            };
        }



        protected override IEnumerable<object> GetValues()
        {
            yield return Value;
            yield return PropertyBluePrint;
            yield return UpdatedAt;
            yield return UpdatedBy;
        }
    }
}
