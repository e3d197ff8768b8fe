/*
 * Company categories. Unselected is zero, and Client, Affiliate and EngineeringPartner are 1 to 3.
 */
namespace Portals.ObroLin.Core.Companies.Entities
{
    public enum CompanyType
    {
        Unselected = 0,
        Client = 1,
        Affiliate,
        EngineeringPartner
    }
}
