/*
 * Models a person's request for portal access. It holds their contact, company and location
 * details and moves between pending, accepted and rejected. Accept issues a new GUID token, Reject
 * refuses once the request is accepted, and AssignToCompanies refuses once it is rejected. Company
 * links are kept as RequestCompanyAssignment objects in a collection that ComplexUpdate updates
 * from a new set, given a selector that picks each assignment's company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Extensions;

namespace Portals.ObroLin.Core.Requests.Entities
{
    public class AccessRequest : Entity, IAggregateRoot, IUserInvitation
    {
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Email { get; private set; }
        public string CompanyName { get; private set; }
        public string ProjectName { get; private set; }
        public virtual State State { get; private set; }
        public string Token { get; private set; }
        public string CompanyType { get; private set; }
        public string ZipCode { get; private set; }
        public string StateCode { get; private set; }
        public string CityName { get; private set; }
        /// <summary>
        /// New requests start as Pending. Only Accept and Reject change this, since the setter is
        /// private.
        /// </summary>
        public RequestState RequestState { get; private set ; } = RequestState.Pending;

        public virtual ICollection<RequestCompanyAssignment> CompanyAssignments { get; private set; } = new HashSet<RequestCompanyAssignment>();
        public virtual ICollection<User> CreatedUsers { get; private set; } = new HashSet<User>();

        protected AccessRequest() { }
        
        /// <summary>
        /// Keeps both the raw state code and a State entity exactly as given, side by side.
        /// </summary>
        public AccessRequest(string firstName, string lastName, string email, string companyName, string companyType, string projectName, string zipCode, string stateCode, State state, string cityName)
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            CompanyName = companyName;
            CompanyType = companyType;
            ProjectName = projectName;
            ZipCode = zipCode;
            StateCode = stateCode;
            State = state;
            CityName = cityName;
        }

        /// <summary>
        /// Has no state check, so it accepts a pending, rejected or already accepted request alike.
        /// Each call replaces Token with a new GUID.
        /// </summary>
        public void Accept()
        {
            RequestState = RequestState.Accepted;
            GenerateToken();
        }

        public void Reject()
        {
            if (RequestState == RequestState.Accepted)
            {
                throw new InvalidOperationException("Cannot reject an already accepted response.");
            }
            
            RequestState = RequestState.Rejected;
        }

        /// <summary>
        /// Works for pending and accepted requests. The Select is lazy, so the assignments, each
        /// pointing back to this request, are created only when ComplexUpdate enumerates them.
        /// </summary>
        public void AssignToCompanies(IEnumerable<Company> companies)
        {
            if (RequestState == RequestState.Rejected)
            {
                throw new InvalidOperationException("Cannot assign a rejected response.");
            }

            var assignments = companies.Select(c => new RequestCompanyAssignment(this, c));
            CompanyAssignments.ComplexUpdate(assignments, assignment => assignment.Company);
        }

        /// <summary>
        /// Uses the GUID's default hyphenated string form, which is 36 characters long.
        /// </summary>
        private void GenerateToken()
        {
            Token = Guid.NewGuid().ToString();
        }
    }
}
