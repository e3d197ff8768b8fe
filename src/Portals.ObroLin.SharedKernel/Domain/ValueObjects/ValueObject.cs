/*
 * Base for value objects whose equality and hash come from the ordered values returned by
 * GetValues.
 */
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.SharedKernel.Domain.ValueObjects
{
    public abstract class ValueObject
    {
        protected abstract IEnumerable<object> GetValues();

        public override bool Equals(object obj)
        {
            return obj is ValueObject other && GetValues().SequenceEqual(other.GetValues());
        }

        public override int GetHashCode()
        {
            // Seeds 17, then hash*31 plus each value's hash, null counting 0: values (1, null)
            // give (527+1)*31 = 16368.
            return GetValues().Aggregate(17, (hash, value) => hash * 31 + (value?.GetHashCode() ?? 0));
        }
    }
}
