/*
 * Contract for the read-only name, company, project and token fields of an invitation.
 */
namespace Portals.ObroLin.Core.Authentication.Entities
{
    public interface IUserInvitation
    {
        string FirstName { get; }
        string LastName { get; }
        string Email { get; }
        string CompanyName { get; }
        string ProjectName { get; }
        string Token { get; }
    }
}
