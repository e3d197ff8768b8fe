/*
 * Join entity linking an access request to a company. The constructor sets only the two navigation
 * references and leaves the Guid key properties at their default values.
 */
using System;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.Requests.Entities
{
    public class RequestCompanyAssignment : Join
    {
        private Guid RequestId { get; set; }
        public Guid CompanyId { get; set; }
        public virtual AccessRequest Request { get; set; }
        public virtual Company Company { get; set; }

        protected RequestCompanyAssignment() { }

        public RequestCompanyAssignment(AccessRequest request, Company company)
        {
            Request = request;
            Company = company;
        }
       
    }
}
