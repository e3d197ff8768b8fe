using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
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
            user.IsEnabled = false;
            await _userManager.UpdateAsync(user);
            return CommandResult.Success();
        }
    }
}
