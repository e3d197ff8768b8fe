/*
 * Handles AddCategoryCommand by loading the requested parent, checking the depth limit, building
 * the Category under that parent, adding it to the repository and committing through the unit of
 * work.
 */
using System;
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
    internal class AddCategoryCommandHandler : ICommandHandler<AddCategoryCommand>
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IUnitOfWork _unitOfWork;

        public AddCategoryCommandHandler(IRepository<Category> categoryRepository, IUnitOfWork unitOfWork)
        {
            _categoryRepository = categoryRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(AddCategoryCommand command, CancellationToken cancellationToken)
        {
            var parentCategory = await _categoryRepository.GetByIdAsync(command.ParentId);

            // If no parent is found, the category is built with a null parent. A parent that
            // already has its own parent would create a third level, so the handler throws before
            // anything is added.
            if (parentCategory?.Parent != null)
                throw new InvalidOperationException("Cannot add more than 2 levels of category heirarchy.");

            var category = new Category(command.Name, parentCategory);
            _categoryRepository.Add(category);

            await _unitOfWork.SaveChangesAsync();

            return CommandResult.Success();
        }
    }
}
