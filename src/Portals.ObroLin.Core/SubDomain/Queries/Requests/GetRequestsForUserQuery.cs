/*
 * Lists access requests visible to the caller. Callers with the admin or engineering-partner role
 * get every request. Other callers get only requests that have a company assignment for their own
 * company. Unlike the project list, product-lead-manager is not in the unrestricted set here.
 */
using Portals.ObroLin.SharedKernel.CQRS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.Core.Region.Services;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Authentication;

namespace Portals.ObroLin.Core.SubDomain.Queries.Requests
{
    public class GetRequestsForUserQuery : IQuery<IEnumerable<AccessRequestDto>>
    {
    }

    public class GetRequestsForUserQueryHandler : IQueryHandler<GetRequestsForUserQuery, IEnumerable<AccessRequestDto>>
    {
        private readonly IRepository<User> _userRepository;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IZipCodeLookupService _zipCodeLookupService;
        private readonly IRepository<AccessRequest> _requestRepository;

        public GetRequestsForUserQueryHandler(IRepository<User> userRepository, IZipCodeLookupService zipCodeLookupService, IRepository<AccessRequest> requestRepository, ICurrentUserIdentity currentUserIdentity)
        {
            _userRepository = userRepository;
            _requestRepository = requestRepository;
            _zipCodeLookupService = zipCodeLookupService;
            _currentUserIdentity = currentUserIdentity;
        }

        public async Task<IEnumerable<AccessRequestDto>> Handle(GetRequestsForUserQuery request, CancellationToken cancellationToken)
        {
            // The two roles are checked with separate HasAnyRole calls joined by ||, so either
            // role grants the full list.
            return(_currentUserIdentity.HasAnyRole("admin") || _currentUserIdentity.HasAnyRole("engineering-partner")) ?
                (await _requestRepository.GetAllAsync()).Select(AccessRequestDto.FromDomain) :
                (await _requestRepository.GetAllAsync(r=> r.CompanyAssignments.Any(a=>a.CompanyId == Guid.Parse(_currentUserIdentity.User.CompanyId)))).Select(AccessRequestDto.FromDomain);
        }
    }
}
