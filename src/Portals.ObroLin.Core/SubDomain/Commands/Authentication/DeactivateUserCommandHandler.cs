/*
 * Deactivates an account by loading the user by id, clearing IsEnabled and saving through
 * UserManager.UpdateAsync. An unknown id returns a failure message before anything changes. A
 * failed update returns the identity error descriptions.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    internal class DeactivateUserCommandHandler : ICommandHandler<DeactivateUserCommand>
    {
        private readonly UserManager<User> _userManager;

        public DeactivateUserCommandHandler(UserManager<User> userManager)
        {
            _userManager = userManager;
        }

        public async Task<CommandResult> Handle(DeactivateUserCommand request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(request.Id.ToString());
            if (user == null)
            {
                return CommandResult.Failure(new[] { "Id doesn't match an existing account." });
            }
            // The user record is kept; only the enabled flag changes.
            user.IsEnabled = false;
            var result = await _userManager.UpdateAsync(user);
            if (!result.Succeeded)
            {
                return CommandResult.Failure(result.Errors.Select(e => e.Description));
            }
            return CommandResult.Success();
        }
    }
}
