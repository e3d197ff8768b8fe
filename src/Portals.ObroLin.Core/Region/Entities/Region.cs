/*
 * Abstract base for regions that carry a name and a code. Subclasses pass both through the
 * constructor, and Match lets a query hit either one without regard to case.
 */
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.Region.Entities
{
    public abstract class Region : IEntity<int>, IAggregateRoot
    {
        public int Id { get; private set; }

        public string Name { get; private set; }
        public string Code { get; private set; }

        protected Region() { }

        public Region(string name, string code)
        {
            Name = name;
            Code = code;
        }

        /// <summary>
        /// Compares lower-cased strings, so "ny" matches code "NY" and "new york" matches name "New
        /// York". A null argument, Code or Name throws.
        /// </summary>
        public bool Match(string codeOrName)
        {
            return Code.ToLower() == codeOrName.ToLower() || Name.ToLower() == codeOrName.ToLower();
        }
    }
}
