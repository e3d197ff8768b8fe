/*
 * Pairs one user with one company, and User.AssignToCompanies builds these from request company
 * assignments. The constructor sets only the navigations, not UserId or CompanyId.
 */
using Portals.ObroLin.Core.Companies.Entities;
using System;

namespace Portals.ObroLin.Core.Authentication.Entities
{
    public class UserCompanyAssignment
    {
        private Guid UserId { get; set; }
        public Guid CompanyId { get; private set; }

        public virtual User User { get; private set; }
        public virtual Company Company { get; private set; }

        protected UserCompanyAssignment() { }
        public UserCompanyAssignment(User user, Company company)
        {
            User = user;
            Company = company;
        }
    }
}
