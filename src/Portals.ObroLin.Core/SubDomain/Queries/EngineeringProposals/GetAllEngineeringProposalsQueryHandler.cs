/*
 * Lists engineering proposals visible to the caller: managers see all of them, and everyone else
 * sees only proposals linked to their own user record. The current user is reloaded from the
 * repository by the identity's id, so its roles can be read and it can be compared with proposal
 * owners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Queries.EngineeringProposals
{
    internal class GetAllEngineeringProposalsQueryHandler : IQueryHandler<GetAllEngineeringProposalsQuery, IEnumerable<EngineeringProposalDto>>
    {
        private readonly IRepository<EngineeringProposal> _repository;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IRepository<User> _usersRepository;

        public GetAllEngineeringProposalsQueryHandler(ICurrentUserIdentity currentUserIdentity, IRepository<User> usersRepository, IRepository<EngineeringProposal> repository)
        {
            _currentUserIdentity = currentUserIdentity;
            _repository = repository;
            _usersRepository = usersRepository;
        }

        public async Task<IEnumerable<EngineeringProposalDto>> Handle(GetAllEngineeringProposalsQuery request, CancellationToken cancellationToken)
        {
            // The identity id is a string, and Guid.Parse throws a FormatException if it is not a
            // valid GUID.
            var currentUser = await _usersRepository.GetByIdAsync(Guid.Parse(_currentUserIdentity.User.Id));
            // Holding either role name counts as manager; the same pair appears in the by-id and
            // snapshot handlers.
            var managerRoles = new string[] { "admin", "engineering-proposal-manager" };
            var userIsManager = currentUser.UserRoles.Any(ur => managerRoles.Contains(ur.Role.Name));

            // For non-managers, proposals with no user are left out of the list.
            var data = userIsManager
                ? await _repository.GetAllAsync()
                : await _repository.GetAllAsync(proposal => proposal.User != null && proposal.User.Equals(currentUser));

            return data.Select(EngineeringProposalDto.FromDomain);
        }
    }
}
