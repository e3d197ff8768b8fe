/*
 * Lists companies of the requested type whose name or TelroriaNo matches an optional search term.
 * The whole predicate is handed to the repository, and each match is mapped to CompanyDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Queries.Companies
{
    internal class GetAllCompaniesQueryHandler : IQueryHandler<GetAllCompaniesQuery, IEnumerable<CompanyDto>>
    {
        private readonly IRepository<Company> _repository;

        public GetAllCompaniesQueryHandler(IRepository<Company> repository)
        {
            _repository = repository;
        }

        public async Task<IEnumerable<CompanyDto>> Handle(GetAllCompaniesQuery query, CancellationToken cancellationToken)
        {
            // The type must always match, and a null or empty term then matches every company of
            // that type. Name matching ignores case under the current culture, while the
            // single-argument Contains used for TelroriaNo is ordinal and case-sensitive.
            var data = await _repository.GetAllAsync(c => c.CompanyType == query.CompanyType && 
                                                          (string.IsNullOrEmpty(query.SearchTerm) ||
                                                           c.Name.Contains(query.SearchTerm, StringComparison.CurrentCultureIgnoreCase) ||
                                                           c.TelroriaNo.Contains(query.SearchTerm)));
            return data.Select(CompanyDto.FromDomain);
        }
    }
}
