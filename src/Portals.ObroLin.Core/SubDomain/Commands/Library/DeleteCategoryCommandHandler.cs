/*
 * Handles DeleteCategoryCommand by asking the category repository to delete by id and then
 * committing through the unit of work. No entity is loaded first, so this handler checks no rule
 * about child categories or linked items.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Commands.Library
{
    internal class DeleteCategoryCommandHandler : ICommandHandler<DeleteCategoryCommand>
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IUnitOfWork _unitOfWork;

        public DeleteCategoryCommandHandler(IRepository<Category> categoryRepository, IUnitOfWork unitOfWork)
        {
            _categoryRepository = categoryRepository;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Success is returned once the save completes. The result of Delete is never inspected.
        /// </summary>
        public async Task<CommandResult> Handle(DeleteCategoryCommand command, CancellationToken cancellationToken)
        {
            _categoryRepository.Delete(command.Id);

            await _unitOfWork.SaveChangesAsync();

            return CommandResult.Success();
        }
    }
}
