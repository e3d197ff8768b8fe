namespace Portals.ObroLin.Core.Companies.Entities
{
    public enum CompanyType
    {
        Client = 1,
        Affiliate,
        EngineeringPartner
    }
}
