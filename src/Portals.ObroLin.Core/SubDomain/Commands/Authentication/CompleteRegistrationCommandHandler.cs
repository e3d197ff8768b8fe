/*
 * Completes a registration from an invitation token. The handler looks the token up across several
 * invitation kinds in a fixed order and treats whatever it finds as an IUserInvitation. It builds
 * a new enabled User from the invitation's name, email and company name plus the command's title,
 * address and password, and creates it through UserManager. It then links the new user back to the
 * matched record according to its concrete type and commits those links through the unit of work.
 * Linking happens only after creation succeeds, and only the final SaveChangesAsync persists the
 * links and any proposal snapshot.
 */
using MediatR;
using Microsoft.AspNetCore.Identity;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.Core.Authentication.ValueObjects;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;
using Portals.ObroLin.SharedKernel.Helpers;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.Core.Projects;
using Microsoft.AspNetCore.Http;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.Region.Entities;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    internal class CompleteRegistrationCommandHandler : ICommandHandler<CompleteRegistrationCommand>
    {
        private readonly IRepository<Project> _projectsRepository;
        private readonly IRepository<ProductQuote> _productQuotesRepository;
        private readonly IRepository<AccessRequest> _accessRequestsRepository;
        private readonly IRepository<ProjectCalculationUser, Guid> _projectCalculationUsersRepository;
        private readonly IRepository<State, int> _stateRepo;
        private readonly IRepository<Country, int> _countryRepo;
        private readonly IRepository<EngineeringProposal> _epRepository;
        private readonly IRepository<EngineeringProposalSnapshot> _historyRepository;
        private readonly UserManager<User> _userManager;
        private readonly IUnitOfWork _unitOfWork;

        public CompleteRegistrationCommandHandler(
            IRepository<Project> projectsRepository,
            IRepository<ProductQuote> productQuotesRepository,
            IRepository<EngineeringProposal> epRepository,
            IRepository<EngineeringProposalSnapshot> historyRepository,
            IRepository<AccessRequest> accessRequestsRepository,
            IRepository<ProjectCalculationUser, Guid> projectCalculationUsersRepository,
            IRepository<State, int> stateRepo,
            IRepository<Country, int> countryRepo,
            UserManager<User> userManager,
            IUnitOfWork unitOfWork)
        {
            _projectsRepository = projectsRepository;
            _productQuotesRepository = productQuotesRepository;
            _accessRequestsRepository = accessRequestsRepository;
            _epRepository = epRepository;
            _historyRepository = historyRepository;
            _projectCalculationUsersRepository = projectCalculationUsersRepository;
            _stateRepo = stateRepo;
            _countryRepo = countryRepo;
            _userManager = userManager;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(CompleteRegistrationCommand command, System.Threading.CancellationToken cancellationToken)
        {
            // Lookup order is product quotes, engineering proposals, projects, access requests,
            // then project calculation users. Each later query runs only while nothing has
            // matched, so the first source holding the token wins.
            IUserInvitation invitaion = await _productQuotesRepository.GetFirstOrDefaultAsync(i => i.Token == command.Token);

            if (invitaion == null)
            {
                invitaion = await _epRepository.GetFirstOrDefaultAsync(i => i.Token == command.Token);
            }

            if (invitaion == null)
            {
                // A project matches either by its own token or by the token of one of its other
                // assignees.
                var project = await _projectsRepository.GetFirstOrDefaultAsync(i => i.Token == command.Token || i.OtherAssignees.Any(ass => ass.Token == command.Token));

                if (project != null)
                {
                    // The query matched on one of two conditions, so when the project's own token
                    // differs, some assignee must carry the token and First finds it. Example: a
                    // token held only by an assignee of project P finds P here. Because P.Token
                    // differs, that assignee becomes the invitation, and the ProjectAssignee
                    // branch below links the user to it.
                    invitaion = project.Token == command.Token ? project : project.OtherAssignees.First(ass => ass.Token == command.Token);
                }
            }

            if (invitaion == null)
            {
                invitaion = await _accessRequestsRepository.GetFirstOrDefaultAsync(i => i.Token == command.Token);
            }

            if (invitaion == null)
            {
                invitaion = await _projectCalculationUsersRepository.GetFirstOrDefaultAsync(i => i.Token == command.Token);
            }

            if (invitaion == null)
            {
                // Nothing has been created or changed yet, so an unknown token leaves no trace.
                return CommandResult.Failure(new[] { "Token doesn't match an invitation." });
            }

            // The invitation supplies identity: the email doubles as the user name, and the first
            // and last names come from it too. The command supplies the title, the address, and
            // the phone, which is used both in the address and as PhoneNumber. State and country
            // are loaded by id before the address is built. A new client Company named after the
            // invitation's company name is created for each registration.
            var user = new User()
            {
                Address = new Address(command.Address.Address1,
                                    command.Address.Address2,
                                    command.Address.Fax,
                                    command.Address.Phone,
                                    command.Address.CityName,
                                    await _stateRepo.GetByIdAsync(command.Address.StateId),
                                    await _countryRepo.GetByIdAsync(command.Address.CountryId),
                                    command.Address.ZipCode),
                AssignedColor = null,
                Email = invitaion.Email,
                Title = command.Title,
                Company = new Company(invitaion.CompanyName, CompanyType.Client, invitaion.CompanyName),
                EmailConfirmed = true,
                FirstName = invitaion.FirstName,
                IsEnabled = true,
                LastName = invitaion.LastName,
                PhoneNumber = command.Address.Phone,
                UserName = invitaion.Email,
                IsPolicyAgreedOn = true,
            };

            // Company assignments and the originating request are set before CreateAsync, so they
            // are part of the user when it is stored.
            if (invitaion is AccessRequest)
            {
                var request = invitaion as AccessRequest;
                user.AssignToCompanies(request.CompanyAssignments);
                user.CreatedByRequest = request;
            }

            // If creation fails, the identity errors are returned and none of the invitation links
            // below are made, so the invitation stays unclaimed.
            var result = await _userManager.CreateAsync(user, command.Password);

            if (!result.Succeeded)
            {
                return CommandResult.Failure(result.Errors.Select(e => e.Description));
            }

            // Each branch links the created user back to the matched record by its concrete type.
            // The checks are independent tests on the same object.
            if (invitaion is ProductQuote)
            {
                (invitaion as ProductQuote).User = user;
            }

            if (invitaion is EngineeringProposal)
            {
                var ep = invitaion as EngineeringProposal;
                ep.SetUser(user);
                // The snapshot is taken after SetUser, so it captures the proposal with the user
                // attached.
                _historyRepository.Add(new EngineeringProposalSnapshot(ep, true));
            }

            if (invitaion is Project)
            {
                (invitaion as Project).AssignedTo = user;
            }

            if (invitaion is ProjectAssignee)
            {
                (invitaion as ProjectAssignee).UpdateUser(user);
            }

            if (invitaion is ProjectCalculationUser)
            {
                (invitaion as ProjectCalculationUser).User = user;
            }


            // Commits the invitation links and any proposal snapshot made above in one save.
            await _unitOfWork.SaveChangesAsync();

            return CommandResult.Success();
        }
    }
}
