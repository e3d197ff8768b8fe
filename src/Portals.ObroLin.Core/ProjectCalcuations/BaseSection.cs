/*
 * Gives the section classes typed Property values built from a PropertyBluePrint's DefaultValue
 * text: int and double defaults are parsed, and a null or empty default yields Property.Empty
 * instead.
 */
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public abstract class BaseSection : Entity
    {
        protected Property<int> GetIntProperty(PropertyBluePrint bluePrint)
        {
            if(string.IsNullOrEmpty(bluePrint.DefaultValue))
                return Property<int>.Empty(bluePrint);

            return new Property<int>(
                int.Parse(bluePrint.DefaultValue),
                bluePrint
            );
        }

        protected Property<double> GetDoubleProperty(PropertyBluePrint bluePrint)
        {
            if(string.IsNullOrEmpty(bluePrint.DefaultValue))
                return Property<double>.Empty(bluePrint);

            return new Property<double>(
                double.Parse(bluePrint.DefaultValue),
                bluePrint
            );
        }

        /// <summary>
        /// Unlike the numeric helpers, a null or empty default is kept as the string value rather
        /// than becoming Empty.
        /// </summary>
        protected Property<string> GetStringProperty(PropertyBluePrint bluePrint)
            => new Property<string>(bluePrint.DefaultValue, bluePrint);
    }
}
