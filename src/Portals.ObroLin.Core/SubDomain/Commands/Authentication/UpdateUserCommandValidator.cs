/*
 * Validates UpdateUserCommand. It requires a non-empty id, first and last name, and an email not
 * held by another user. It also requires a password only when UpdatePassword is set, a valid
 * address, and a company unless IsAdmin is set.
 */
using FluentValidation;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class UpdateUserCommandValidator : AbstractValidator<UpdateUserCommand>
    {
        private readonly UserManager<User> userManager;

        public UpdateUserCommandValidator(UserManager<User> userManager)
        {
            RuleFor(e => e.Id).NotEqual(default(System.Guid));

            RuleFor(e => e.FirstName).NotEmpty();
            RuleFor(e => e.LastName).NotEmpty();

            RuleFor(e => e.Email).NotNull()
                .NotEmpty()
                .MustAsync(BeUnique)
                .WithMessage("Email is already in use for another account.");

            RuleFor(e => e.Password).NotEmpty().When(e => e.UpdatePassword);

            RuleFor(e => e.Address).NotNull().SetValidator(new CreatedAddressDtoValidator());
            RuleFor(e => e.CompanyId).NotEmpty().When(e=> !e.IsAdmin);

            // Assigned after the rules are registered, which works because BeUnique reads it only
            // when validation runs.
            this.userManager = userManager;
        }

        /// <summary>
        /// Empty emails pass here, since the NotEmpty rule already reports them. An email is unique
        /// when no user has it or the user holding it is the one being updated. For example,
        /// re-saving a user's own unchanged email passes.
        /// </summary>
        private async Task<bool> BeUnique(UpdateUserCommand command, string email, CancellationToken arg2)
        {
            if (string.IsNullOrEmpty(email))
            {
                return true;
            }
            var user = await userManager.FindByEmailAsync(email);
            return user == null || user.Id == command.Id;
        }
    }
}
