/*
 * Creates user accounts. AddUserCommand carries the new user's details and an AddressDto.
 * AddUserCommandValidator checks the required fields and that the email is unique, and checks the
 * address through CreatedAddressDtoValidator. AddUserCommandHandler then resolves the state,
 * country and company, builds the User and creates it with its password through UserManager.
 * Callers with the admin or engineering-partner role may also choose the company and assign roles,
 * while other callers always get their own company and no roles.
 */
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Authentication.ValueObjects;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class AddUserCommand : ICommand
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public AddressDto Address { get; set; }

        /// <summary>
        /// Fixed at false, so the handler sets EmailConfirmed to true on every new user and skips
        /// generating and sending a confirmation token.
        /// </summary>
        public bool SendConfirmationEmail => false;

        public bool IsSubscribedToNews { get; set; }

        public bool IsInvestor { get; set; }

        public bool IsCompanyAdmin { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// The validator drops the CompanyId requirement when this is true, whatever the caller's
        /// roles, but the handler grants the admin role only to users created by admin or
        /// engineering-partner callers.
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        /// Applied only for admin-type callers, and only when IsAdmin is false, the list has at
        /// least one entry and user.IsEligibaleForOtherRoles() returns true.
        /// </summary>
        public IEnumerable<string> OtherRoles { get; set; }

        /// <summary>
        /// Used only when the caller is admin-type; for other callers the new user is always placed
        /// in the caller's own company.
        /// </summary>
        public Guid? CompanyId { get; set; }
    }

    public class AddressDto
    {
        public string Phone { get; set; }

        public string Fax { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public int CountryId { get; set; }

        public int StateId { get; set; }

        public string CityName { get; set; }

        public string ZipCode { get; set; }

        /// <summary>
        /// Maps a domain Address back to the DTO, keeping only the ids of Country and State, so
        /// both must be non-null.
        /// </summary>
        public static AddressDto FromDomain(Address address)
        {
            return new AddressDto
            {
                Address1 = address.Address1,
                Address2 = address.Address2,
                CityName = address.CityName,
                CountryId = address.Country.Id,
                Fax = address.Fax,
                Phone = address.Phone,
                StateId = address.State.Id,
                ZipCode = address.ZipCode
            };
        }
    }

    /// <summary>
    /// Shared by the add-user and complete-registration validators. Zero ids count as missing, and
    /// Address1, Address2 and Fax are not checked.
    /// </summary>
    public class CreatedAddressDtoValidator : AbstractValidator<AddressDto>
    {
        public CreatedAddressDtoValidator()
        {
            RuleFor(c => c.CountryId).NotEqual(0);
            RuleFor(c => c.StateId).NotEqual(0);
            RuleFor(c => c.ZipCode).NotEmpty();
            RuleFor(c => c.Phone).NotEmpty();
            RuleFor(c => c.CityName).NotEmpty();
        }
    }

    public class AddUserCommandValidator : AbstractValidator<AddUserCommand>
    {
        private readonly UserManager<User> userManager;

        public AddUserCommandValidator(UserManager<User> userManager)
        {
            RuleFor(e => e.FirstName).NotEmpty();
            RuleFor(e => e.LastName).NotEmpty();
            // BeUnique passes empty values, so an empty email produces the NotEmpty message but
            // not the uniqueness message.
            RuleFor(e => e.Email).NotEmpty().NotNull().MustAsync(BeUnique).WithMessage("Email is already in use for another account.");
            RuleFor(e => e.Password).NotEmpty();
            RuleFor(e => e.Address).NotNull().SetValidator(new CreatedAddressDtoValidator());
            // NotEmpty on a nullable Guid rejects both null and Guid.Empty. The rule is skipped
            // when IsAdmin is true.
            RuleFor(e => e.CompanyId).NotEmpty().When(e => !e.IsAdmin);
            this.userManager = userManager;

        }

        /// <summary>
        /// Passes only when UserManager finds no account with this email. The cancellation token is
        /// not passed on to the lookup.
        /// </summary>
        private async Task<bool> BeUnique(string email, CancellationToken arg2)
        {
            if (string.IsNullOrEmpty(email))
            {
                return true;
            }
            var user = await userManager.FindByEmailAsync(email);
            return user == null;
        }
    }

    internal class AddUserCommandHandler : ICommandHandler<AddUserCommand>
    {
        private readonly IRepository<Company> _companyRepository;
        private readonly IConfirmEmailHelper _confirmEmailHelper;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly UserManager<User> _userManager;
        private readonly IRepository<State, int> _stateRepo;
        private readonly IRepository<Country, int> _countryRepo;

        public AddUserCommandHandler(IRepository<Company> companyRepository,
            IConfirmEmailHelper confirmEmailHelper,
            ICurrentUserIdentity currentUserIdentity,
            UserManager<User> userManager,
            IRepository<State, int> stateRepo,
            IRepository<Country, int> countryRepo)
        {
            _companyRepository = companyRepository;
            _confirmEmailHelper = confirmEmailHelper;
            _currentUserIdentity = currentUserIdentity;
            _userManager = userManager;
            _stateRepo = stateRepo;
            _countryRepo = countryRepo;
        }

        public async Task<CommandResult> Handle(AddUserCommand command, CancellationToken cancellationToken)
        {
            // Either role counts as admin here, which allows free choice of company and role
            // assignment.
            var currentUserIsAdmin = _currentUserIdentity.HasAnyRole("admin") || _currentUserIdentity.HasAnyRole("engineering-partner");

            // The address is built from the State and Country entities looked up by id, not from
            // the raw ids.
            var state = await _stateRepo.GetByIdAsync(command.Address.StateId);
            var country = await _countryRepo.GetByIdAsync(command.Address.CountryId);
            var address = new Address(command.Address.Address1, command.Address.Address2, command.Address.Fax, command.Address.Phone, command.Address.CityName, state, country, command.Address.ZipCode);
            Company company = null;
            // An admin caller with CompanyId null gets a user with no company. For a non-admin
            // caller, the command's CompanyId is ignored and the caller's own CompanyId string is
            // parsed, which throws if it is not a valid Guid.
            if (currentUserIsAdmin)
            {
                if (command.CompanyId.HasValue)
                {
                    company = await _companyRepository.GetByIdAsync(command.CompanyId.Value);
                }
            }
            else
            {
                company = await _companyRepository.GetByIdAsync(Guid.Parse(_currentUserIdentity.User.CompanyId));
            }
            var user = new User(command.FirstName,
                command.LastName,
                command.Email,
                address,
                command.IsSubscribedToNews,
                command.IsInvestor,
                command.IsEnabled, company)
            {
                EmailConfirmed = !command.SendConfirmationEmail,
                IsCompanyAdmin = command.IsCompanyAdmin
            };
            // Roles are added only after this call succeeds.
            var result = await _userManager.CreateAsync(user, command.Password);
            // Role assignment overwrites the result, so a failed role step returns Failure even
            // though the account was already created.
            if (result.Succeeded && currentUserIsAdmin)
            {
                if (command.IsAdmin)
                {
                    // IsAdmin takes precedence, and OtherRoles is ignored when it is set.
                    result = await _userManager.AddToRoleAsync(user, "admin");
                }
                else if (command.OtherRoles != null && command.OtherRoles.Any() && user.IsEligibaleForOtherRoles())
                {
                    result = await _userManager.AddToRolesAsync(user, command.OtherRoles);
                }
            }

            if (!result.Succeeded)
            {
                return CommandResult.Failure(result.Errors.Select(e => e.Description));
            }

            // Reached only after creation and any role assignment have succeeded.
            if (command.SendConfirmationEmail)
            {
                var token = await _userManager.GenerateEmailConfirmationTokenAsync(user);
                await _confirmEmailHelper.SendConfirmationEmail(user, token);
            }

            return CommandResult.Success();
        }
    }
}
