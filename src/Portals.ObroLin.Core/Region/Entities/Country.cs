/*
 * Models a country as a region, passing name and code straight to the base.
 */
namespace Portals.ObroLin.Core.Region.Entities
{
    public class Country : Region
    {
        protected Country()
        {
        }

        public Country(string name, string code) : base(name, code)
        {
        }
    }
}
