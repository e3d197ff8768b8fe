/*
 * Declares the update-project handler as partial and keeps its injected project repository, user
 * repository and unit of work in read-only fields for the handler's work.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.SubDomain.Commands.Projects
{
    internal partial class UpdateProjectCommandHandler : ICommandHandler<UpdateProjectCommand>
    {
        private readonly IRepository<Project> _repository;
        private readonly IRepository<User> _userRepository;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The constructor only assigns its arguments and checks none of them for null.
        /// </summary>
        public UpdateProjectCommandHandler(
            IRepository<Project> repository,
            IRepository<User> userRepository,
            IUnitOfWork unitOfWork)
        {
            _repository = repository;
            _userRepository = userRepository;
            _unitOfWork = unitOfWork;
        }
    }
}
