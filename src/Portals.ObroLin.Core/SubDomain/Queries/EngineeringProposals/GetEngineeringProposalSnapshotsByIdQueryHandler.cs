/*
 * Returns the stored snapshots of one engineering proposal as domain entities rather than DTOs,
 * after the same manager-or-owner check used by the other proposal handlers. Non-managers need an
 * extra proposal lookup to confirm ownership, while managers go straight to the snapshot query.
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
    internal class GetEngineeringProposalSnapshotsByIdQueryHandler : IQueryHandler<GetEngineeringProposalSnapshotsByIdQuery, IEnumerable<EngineeringProposalSnapshot>>
    {
        private readonly IRepository<EngineeringProposalSnapshot> _repository;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IRepository<User> _usersRepository;
        private readonly IRepository<EngineeringProposal> _proposalRepository;

        public GetEngineeringProposalSnapshotsByIdQueryHandler(IRepository<EngineeringProposalSnapshot> repository, ICurrentUserIdentity currentUserIdentity, IRepository<User> usersRepository, IRepository<EngineeringProposal> proposalRepository)
        {
            _repository = repository;
            _currentUserIdentity = currentUserIdentity;
            _usersRepository = usersRepository;
            _proposalRepository = proposalRepository;
        }

        public async Task<IEnumerable<EngineeringProposalSnapshot>> Handle(GetEngineeringProposalSnapshotsByIdQuery request, CancellationToken cancellationToken)
        {
            // The caller's user record is reloaded by the parsed identity id, so its UserRoles can
            // be read and it can be compared with the proposal owner.
            var currentUser = await _usersRepository.GetByIdAsync(Guid.Parse(_currentUserIdentity.User.Id));
            var managerRoles = new string[] { "admin", "engineering-proposal-manager" };
            var userIsManager = currentUser.UserRoles.Any(ur => managerRoles.Contains(ur.Role.Name));

            if (!userIsManager)
            {
                // Here request.Id is read as a proposal id, the same value later matched against
                // each snapshot's EngineeringProposalId.
                var proposal = await _proposalRepository.GetByIdAsync(request.Id);
                if (proposal?.User == null || !proposal.User.Equals(currentUser))
                {
                    // Denial returns an empty sequence rather than null, unlike the
                    // single-proposal handler, so a missing proposal and a proposal owned by
                    // someone else look the same.
                    return Enumerable.Empty<EngineeringProposalSnapshot>();
                }
            }

            // For managers no proposal lookup happens, so an unknown id simply yields whatever
            // snapshots carry that id.
            return await _repository.GetAllAsync(snapshot => snapshot.EngineeringProposalId == request.Id);
        }
    }
}
