/*
 * Handles AddDetailItemCommand in three steps. It fetches the categories named in the command,
 * builds a DetailItem from the command's fields and those categories, then adds it and commits
 * with a single SaveChangesAsync call.
 */
using System.Linq;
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
    internal class AddDetailItemCommandHandler : ICommandHandler<AddDetailItemCommand>
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<DetailItem> _detailItemRepository;
        private readonly IUnitOfWork _unitOfWork;

        public AddDetailItemCommandHandler(IRepository<Category> categoryRepository,
            IRepository<DetailItem> detailItemRepository, IUnitOfWork unitOfWork)
        {
            _categoryRepository = categoryRepository;
            _detailItemRepository = detailItemRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(AddDetailItemCommand command, CancellationToken cancellationToken)
        {
            // Ids that match no category are dropped without error. For example, three ids with
            // one unknown yield an item linked to two categories.
            var categories = await _categoryRepository.GetAllAsync(c => command.CategoryIds.Contains(c.Id));

            var item = new DetailItem(command.Number, command.Name, command.File, command.Thumbnail, categories);
            _detailItemRepository.Add(item);

            await _unitOfWork.SaveChangesAsync();

            return CommandResult.Success();
        }
    }
}
