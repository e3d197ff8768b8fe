/*
 * A region with its own name and code that keeps a reference to the country it belongs to.
 */
namespace Portals.ObroLin.Core.Region.Entities
{
    public class State : Region
    {
        public virtual Country Country { get; private set; }

        protected State() { }

        public State(string name, string code, Country country) : base(name, code)
        {
            Country = country;
        }
    }
}
