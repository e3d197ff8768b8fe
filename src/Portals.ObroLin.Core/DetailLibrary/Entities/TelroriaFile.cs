/*
 * Describes a stored file by its display name and physical path, as a value object whose GetValues
 * yields both fields in that order.
 */
using System.Collections.Generic;
using Portals.ObroLin.SharedKernel.Domain.ValueObjects;

namespace Portals.ObroLin.Core.DetailLibrary.Entities
{
    public class TelroriaFile : ValueObject
    { 
        public string Name { get; private set; }

        public string PhysicalPath { get;  private set; }
        protected TelroriaFile() { }
        public TelroriaFile (string name, string physicalPath)
        {
            this.Name = name;
            this.PhysicalPath = physicalPath;
        }

        /// <summary>
        /// True only when both fields are null or empty, so a file with a name but no path is not
        /// empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(PhysicalPath);
        protected override IEnumerable<object> GetValues()
        {
            yield return Name;
            yield return PhysicalPath;
         }
    }
}
