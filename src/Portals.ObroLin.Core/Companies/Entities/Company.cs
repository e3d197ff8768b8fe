/*
 * Holds a company's name, type, optional TelroriaNo and set of employee users, which are changed
 * only through the public constructor or UpdateCompany.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.Companies.Entities
{
    public class Company : Entity, IAggregateRoot
    {
        public string Name { get; private set; }
        public string TelroriaNo { get; private set; }
        public CompanyType CompanyType { get; private set; }
        /// <summary>
        /// Starts as an empty HashSet, so Employees is non-null after either constructor.
        /// </summary>
        public virtual ICollection<User> Employees { get; private set; } = new HashSet<User>();

        protected Company() { }

        public Company(string name, CompanyType companyType, string telroriaNo = null)
        {
            this.Name = name;
            this.CompanyType = companyType;
            this.TelroriaNo = telroriaNo;
        }

        /// <summary>
        /// Overwrites all three fields together, so passing null for telroriaNo clears an existing
        /// number.
        /// </summary>
        public void UpdateCompany(string name, CompanyType companyType, string telroriaNo)
        {
            this.Name = name;
            this.CompanyType = companyType;
            this.TelroriaNo = telroriaNo;
        }
    }
}
