/*
 * Fetches one project by id for the current user. It returns the project's ProjectDto only when
 * the user holds a manager role or is assigned to the project, and null otherwise. The user record
 * is loaded first so assignment can be compared against it.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Queries.Projects
{
    internal class GetProjectByIdQueryHandler : IQueryHandler<GetProjectByIdQuery, ProjectDto>
    {
        private readonly IRepository<Project> _repository;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IRepository<User> _usersRepository;

        public GetProjectByIdQueryHandler(ICurrentUserIdentity currentUserIdentity,
            IRepository<User> usersRepository,
            IRepository<Project> repository)
        {
            _currentUserIdentity = currentUserIdentity;
            _usersRepository = usersRepository;
            _repository = repository;
        }

        public async Task<ProjectDto> Handle(GetProjectByIdQuery request, CancellationToken cancellationToken)
        {
            // The identity's user id string must parse as a Guid; otherwise Guid.Parse throws
            // before any lookup.
            var currentUser = await _usersRepository.GetByIdAsync(System.Guid.Parse(_currentUserIdentity.User.Id));
            // Holding any one of these roles grants access to every project, whatever its
            // assignment.
            var userIsManager = _currentUserIdentity.HasAnyRole(new[] { "admin",
                "engineering-partner",
                "product-lead-manager" });
            var entity = await _repository.GetByIdAsync(request.Id);
            // && binds tighter than ||, so access means being a manager, being the main assignee,
            // or appearing among OtherAssignees by UserId. A missing project and a refused one
            // both return null, so callers cannot tell them apart.
            if (entity != null && (userIsManager || entity.AssignedTo != null && entity.AssignedTo.Equals(currentUser) || entity.OtherAssignees.Any(ass => ass.UserId == currentUser.Id)))
            {
                return ProjectDto.FromDomain(entity);
            }

            return null;
        }
    }
}
