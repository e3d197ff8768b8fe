/*
 * Immutable request for companies of one type, optionally narrowed by a search term; both values
 * are fixed at construction because the properties have no setters.
 */
using System.Collections.Generic;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Queries.Companies
{
    public class GetAllCompaniesQuery : IQuery<IEnumerable<CompanyDto>>
    {
        public CompanyType CompanyType { get; }
        public string SearchTerm { get; }

        public GetAllCompaniesQuery(CompanyType companyType, string searchTerm)
        {
            CompanyType = companyType;
            SearchTerm = searchTerm;
        }
    }
}
