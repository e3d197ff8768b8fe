/*
 * Defines a property as an entity whose id is its name. It also holds a data type, a kind, an
 * optional default, an optional list of options and a flag.
 */
using Portals.ObroLin.SharedKernel.Domain.Entities;
using System;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class PropertyBluePrint : Entity<string>, IAggregateRoot
    {
        /// <summary>
        /// Name only reads the entity id, which the constructor sets from the name argument.
        /// </summary>
        public string Name { get => base.Id; }
        public DataType DataType { get; set; }
        public PropertyType PropertyType { get; set; }
        public String DefaultValue { get; set; }
        public bool IsSercetForAffiliate { get; set; }
        public string[] Options { get; set; }

        protected PropertyBluePrint()
        {
        }
        public PropertyBluePrint(string name, string defaultValue = null, string[] options = null)
        {
            base.Id = name;
            DefaultValue = defaultValue;
            Options = options;
            // For example, a null default gives Constant, while a default of "5" gives Formula.
            PropertyType = string.IsNullOrEmpty(defaultValue) ? PropertyType.Constant : PropertyType.Formula;

        }

    }

}
