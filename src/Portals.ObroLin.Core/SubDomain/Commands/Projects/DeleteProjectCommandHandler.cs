/*
 * Handles project deletion by Id: it asks the repository to delete and then saves through the unit
 * of work. It always reports success and does not check whether the project existed.
 */
using MediatR;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.SubDomain.Commands.Projects
{
    internal class DeleteProjectCommandHandler : ICommandHandler<DeleteProjectCommand>
    {
        private readonly IRepository<Project> _repository;
        private readonly IUnitOfWork _unitOfWork;

        public DeleteProjectCommandHandler(IRepository<Project> repository, IUnitOfWork unitOfWork)
        {
            _repository = repository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(DeleteProjectCommand c, CancellationToken cancellationToken)
        {
            // Delete gets only the Id, and the save that follows commits the unit of work.
            _repository.Delete(c.Id);
            await _unitOfWork.SaveChangesAsync();

            return CommandResult.Success();
        }
    }
}
