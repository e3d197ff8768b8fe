/*
 * Starts a password reset. The handler finds the user by email and asks UserManager for a reset
 * token. It passes the user and the token to the email helper, which builds the reset link and
 * enqueues the message. Success is reported once the message is enqueued, not when it is
 * delivered.
 */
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

    internal class SendForgotPasswordEmailCommandHandler : ICommandHandler<SendForgotPasswordEmailCommand>
    {
        private readonly UserManager<User> _userManager;
        private readonly IConfirmEmailHelper _confirmEmailHelper;

        public SendForgotPasswordEmailCommandHandler(UserManager<User> userManager, IConfirmEmailHelper confirmEmailHelper)
        {
            _userManager = userManager;
            _confirmEmailHelper = confirmEmailHelper;
        }

        public async Task<CommandResult> Handle(SendForgotPasswordEmailCommand command, CancellationToken cancellationToken)
        {
            // The companion validator requires this email to match an existing account.
            var user = await _userManager.FindByEmailAsync(command.Email);
            var token = await _userManager.GeneratePasswordResetTokenAsync(user);
            await _confirmEmailHelper.SendForgotPasswordEmail(user, token);
            return CommandResult.Success();
        }
    }
}
