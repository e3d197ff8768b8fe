/*
 * Updates a user's profile, address, company, flags and optional password, and for admins their
 * roles, then can start email reconfirmation. Whether the caller is an admin decides two things:
 * non-admins get the company defaulted to their own, and only admins have roles rewritten. The
 * identity calls run in the order update, remove roles, add roles, each only if the one before
 * succeeded. Any failure returns that call's errors, and the confirmation email goes out only
 * after every identity call succeeded.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Authentication.ValueObjects;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    internal class UpdateUserCommandHandler : ICommandHandler<UpdateUserCommand>
    {
        private readonly IRepository<Company> _companyRepository;
        private readonly UserManager<User> _userManager;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IConfirmEmailHelper _confirmEmailHelper;
        private readonly IRepository<State, int> _stateRepo;
        private readonly IRepository<Country, int> _countryRepo;

        public UpdateUserCommandHandler(
            IRepository<Company> companyRepository,
            ICurrentUserIdentity currentUserIdentity,
            UserManager<User> userManager,
            IConfirmEmailHelper confirmEmailHelper,
            IRepository<State, int> stateRepo,
            IRepository<Country, int> countryRepo)
        {
            _companyRepository = companyRepository;
            _userManager = userManager;
            _currentUserIdentity = currentUserIdentity;
            _confirmEmailHelper = confirmEmailHelper;
            _stateRepo = stateRepo;
            _countryRepo = countryRepo;
        }

        public async Task<CommandResult> Handle(UpdateUserCommand command, CancellationToken cancellationToken)
        {
            // Callers with the engineering-partner role count as admins for the rest of this
            // method.
            bool currentUserIsAdmin = _currentUserIdentity.HasAnyRole("admin") || _currentUserIdentity.HasAnyRole("engineering-partner");

            // State and country are looked up by id and passed straight into the new Address
            // value.
            var state = await _stateRepo.GetByIdAsync(command.Address.StateId);
            var country = await _countryRepo.GetByIdAsync(command.Address.CountryId);
            var address = new Address(command.Address.Address1, command.Address.Address2, command.Address.Fax, command.Address.Phone, command.Address.CityName,
                state,
                country,
                command.Address.ZipCode);

            // An explicit CompanyId always wins over the caller's own company. For an admin who
            // sends no CompanyId, the user's company is set to null.
            Company company = null;
            if (!currentUserIsAdmin)
            {
                // Guid.Parse throws if the caller's CompanyId is null or not a valid GUID.
                company = await _companyRepository.GetByIdAsync(Guid.Parse(_currentUserIdentity.User.CompanyId));
            }

            if (command.CompanyId.HasValue)
            {
                company = await _companyRepository.GetByIdAsync(command.CompanyId.Value);
            }

            User user = await _userManager.FindByIdAsync(command.Id.ToString());

            user.FirstName = command.FirstName;
            user.LastName = command.LastName;
            user.Email = command.Email;
            user.Address = address;
            user.IsSubscripedToNews = command.IsSubscribedToNews;
            user.SetIsInvestor(command.IsInvestor);
            user.IsEnabled = command.IsEnabled;
            user.Company = company;
            user.IsCompanyAdmin = command.IsCompanyAdmin;

            // Clearing the flag here means UpdateAsync persists it before the confirmation token
            // is generated further down.
            if (command.SendConfirmationEmail)
            {
                user.EmailConfirmed = false;
            }

            if (command.UpdatePassword)
            {
                // The hash is written straight onto the entity and saved by the UpdateAsync call
                // below, rather than through a password-change call.
                user.PasswordHash = _userManager.PasswordHasher.HashPassword(user, command.Password);
            }

            var identityResult = await _userManager.UpdateAsync(user);

            if (identityResult.Succeeded && currentUserIsAdmin)
            {
                // The target set is OtherRoles plus "admin" when IsAdmin is set. For example,
                // current {admin, editor} with target {editor, viewer} removes admin and adds
                // viewer.
                var roles = command.OtherRoles.ToList();
                if (command.IsAdmin)
                {
                    roles.Add("admin");
                }

                // These queries are lazy and read user.UserRoles only when the role calls below
                // enumerate them.
                var userRoles = user.UserRoles.Select(ur => ur.Role.Name);

                var toBeRemoved = userRoles.Where(ur => !roles.Contains(ur));
                var toBeAdded = roles.Where(r => !userRoles.Contains(r));

                identityResult = await _userManager.RemoveFromRolesAsync(user, toBeRemoved);
                if (identityResult.Succeeded)
                {
                    identityResult = await _userManager.AddToRolesAsync(user, toBeAdded);
                }
            }

            // The errors returned come from whichever identity call failed, since each later call
            // runs only after the one before it succeeded.
            if (!identityResult.Succeeded)
            {
                return CommandResult.Failure(identityResult.Errors.Select(e => e.Description));
            }

            // Reached only when all identity updates succeeded, so the token is issued for the
            // saved user.
            if (command.SendConfirmationEmail)
            {
                var token = await _userManager.GenerateEmailConfirmationTokenAsync(user);
                await _confirmEmailHelper.SendConfirmationEmail(user, token);
            }

            return CommandResult.Success();
        }
    }
}
