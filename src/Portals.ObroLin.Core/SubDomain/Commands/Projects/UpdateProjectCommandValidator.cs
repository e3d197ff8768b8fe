/*
 * Validates a project update. Exactly one of UserId and Email must be given. A given email must be
 * well formed and not belong to any existing account. Each extra assignee is checked by the
 * assignee validator, which shares the same user repository.
 */
using FluentValidation;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Projects
{
    public class UpdateProjectCommandValidator : AbstractValidator<UpdateProjectCommand>
    {
        private readonly IRepository<User> _userRepository;
        public UpdateProjectCommandValidator(   IRepository<User> userRepository)
        {
            _userRepository = userRepository;

            // The rule targets the whole command because the check needs two properties at once.
            RuleFor(_ => _)
              .Must(HaveEmailOrUserIdAndNotBoth)
              .WithName("User")
              .WithMessage("You must specify a user or type an email address.");

            // The async rule runs a repository query, so the validator must be run asynchronously
            // for it to apply.
            RuleFor(_ => _.Email)
               .EmailAddress()
               .MustAsync(HaveNonExistingUser);
                
            RuleForEach(_ => _.OtherAssignees)
                .SetValidator(new CreateProjectAssigneeValidator(userRepository))
                .WithMessage("Vague...");
        }

        private bool HaveEmailOrUserIdAndNotBoth(UpdateProjectCommand c)
        {
            if (c.UserId != default && !string.IsNullOrEmpty(c.Email))
            {
                return false;
            }
            else if (c.UserId == default && string.IsNullOrEmpty(c.Email))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The email is matched exactly against stored addresses, and any match fails the rule.
        /// </summary>
        private async Task<bool> HaveNonExistingUser(UpdateProjectCommand c, string email, CancellationToken arg2)
        {
            return !await _userRepository.AnyAsync(u => u.Email == email);
        }
    }
}
