/*
 * Validates a forgot-password request by checking asynchronously that its email belongs to an
 * existing account. If not, it reports the "doesn't match an existing account" message.
 */
using FluentValidation;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Companies.Entities;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class SendForgotPasswordEmailCommandValidator : AbstractValidator<SendForgotPasswordEmailCommand>
    {
        private readonly UserManager<User> userManager;

        public SendForgotPasswordEmailCommandValidator(UserManager<User> userManager)
        {
            this.userManager = userManager;

            RuleFor(_ => _.Email).MustAsync(MatchExistingAccount).WithMessage("Email doesn't match an existing account.");
        }

        /// <summary>
        /// Any user found by email counts, whatever its enabled state.
        /// </summary>
        private async Task<bool> MatchExistingAccount(SendForgotPasswordEmailCommand command, string email, CancellationToken arg2)
        {
            return await userManager.FindByEmailAsync(email) != null;
        }
    }
}
