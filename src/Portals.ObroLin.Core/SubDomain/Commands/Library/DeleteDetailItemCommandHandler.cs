/*
 * Handles DeleteDetailItemCommand by loading the item by id, passing the loaded entity to the
 * repository's Delete and committing through the unit of work. It deletes an entity rather than an
 * id, unlike the category handler.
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
    public class DeleteDetailItemCommandHandler : ICommandHandler<DeleteDetailItemCommand>
    {
        private readonly IRepository<DetailItem> _detailItemsRepository;
        private readonly IUnitOfWork _unitOfWork;

        public DeleteDetailItemCommandHandler(IRepository<DetailItem> detailItemsRepository, IUnitOfWork unitOfWork)
        {
            _detailItemsRepository = detailItemsRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(DeleteDetailItemCommand command, CancellationToken cancellationToken)
        {
            var detailItem = await _detailItemsRepository.GetByIdAsync(command.Id);

            // Delete receives the loaded entity, so the lookup must run first. Whatever
            // GetByIdAsync returned is passed on as is.
            _detailItemsRepository.Delete(detailItem);
            await _unitOfWork.SaveChangesAsync();

            return CommandResult.Success();
        }
    }
}
