/*
 * Confirms a user's email. The handler loads the user by the command's id, converting the Guid to
 * a string for UserManager, and passes the token to ConfirmEmailAsync. A failed identity result
 * becomes a failure carrying each error description; otherwise the handler reports success.
 */
using MediatR;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    internal class ConfirmEmailCommandHandler : ICommandHandler<ConfirmEmailCommand>
    {
        private readonly UserManager<User> _userManager;

        public ConfirmEmailCommandHandler(UserManager<User> userManager)
        {
            _userManager = userManager;
        }

        public async Task<CommandResult> Handle(ConfirmEmailCommand request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(request.Id.ToString());

            var result = await _userManager.ConfirmEmailAsync(user, request.Token);

            if (!result.Succeeded)
            {
                return CommandResult.Failure(result.Errors.Select(e => e.Description));
            }

            return CommandResult.Success();
        }
    }
}
