/*
 * Loads one company by id through the generic repository and maps it to CompanyDto, with no
 * filtering by type or by the current user.
 */
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Queries.Companies
{
    internal class GetCompanyQueryHandler : IQueryHandler<GetCompanyQuery, CompanyDto>
    {
        private readonly IRepository<Company> repository;

        public GetCompanyQueryHandler(IRepository<Company> repository)
        {
            this.repository = repository;
        }

        public async Task<CompanyDto> Handle(GetCompanyQuery request, CancellationToken cancellationToken)
        {
            // Whatever GetByIdAsync returns, including for an id with no entity, goes straight to
            // FromDomain with no check here.
            var data = await repository.GetByIdAsync(request.Id);

            return CompanyDto.FromDomain(data);
        }
    }
}
