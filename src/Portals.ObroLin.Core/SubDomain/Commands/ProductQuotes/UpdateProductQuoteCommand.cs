/*
 * Replaces the product specifications of an existing quote. Only signed-in callers get through.
 * Admins and product-lead managers may edit any quote, and other users only quotes linked to their
 * own account. Every refused case ends in the same InvalidOperationException, and nothing is
 * saved.
 */
using MediatR;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Microsoft.AspNetCore.Identity;

namespace Portals.ObroLin.Core.SubDomain.Commands.ProductQuotes
{
    public class UpdateProductQuoteCommand : ICommand
    {
        public Guid Id { get; set; }
        public IEnumerable<CreateProductSpecification> ProductSpecifications { get; set; }
    }

    internal class UpdateProductQuoteCommandHandler : ICommandHandler<UpdateProductQuoteCommand>
    {
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IRepository<ProductQuote> _repository;
        private readonly UserManager<User> _userManager;
        private readonly IUnitOfWork _unitOfWork;

        public UpdateProductQuoteCommandHandler(
            ICurrentUserIdentity currentUserIdentity,
            IRepository<ProductQuote> repository,
            UserManager<User> userManager,
            IUnitOfWork unitOfWork)
        {
            _currentUserIdentity = currentUserIdentity;
            _repository = repository;
            _userManager = userManager;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(UpdateProductQuoteCommand command, CancellationToken cancellationToken)
        {
            if (_currentUserIdentity.User.IsAuthenticated)
            {
                var currentUser = await _userManager.FindByIdAsync(_currentUserIdentity.User.Id);

                // The quote is loaded before the role check because ownership is decided by
                // comparing its linked user with the caller.
                var productQuote = await _repository.GetByIdAsync(command.Id);
                // A quote with no linked user has a null User?.Id, so only staff roles can edit
                // it.
                if (_currentUserIdentity.HasAnyRole("admin") || _currentUserIdentity.HasAnyRole("product-lead-manager") ||
                    productQuote.User?.Id == currentUser.Id)
                {
                    // Specifications are rebuilt from the request in the same way as on creation,
                    // then handed to the quote entity.
                    var productSpecifications = command.ProductSpecifications.Select(s =>
                    {
                        return new ProductSpecification(s.Quantity, s.ProductId);
                    }).ToArray();

                    productQuote.UpdateProductSpecifications(productSpecifications);

                    // The save happens only after the permission check has passed.
                    await _unitOfWork.SaveChangesAsync();

                    return CommandResult.Success();
                }
            }

            // Reached both by anonymous callers and by signed-in users who neither hold a staff
            // role nor own the quote.
            throw new InvalidOperationException("Not allowed");
        }
    }
}
