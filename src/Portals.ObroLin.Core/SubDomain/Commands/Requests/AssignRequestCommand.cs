/*
 * Assigns an access request to one or more affiliate companies and notifies their users. The
 * validator requires every distinct id in AssigneeIds to name an Affiliate company. The handler
 * loads the request and those companies and assigns them. If the request has created users, it
 * copies the resulting assignments to the first one. It saves, then queues one "assigned_request"
 * email for each user whose company is among the assignees. Emails are queued only after
 * SaveChangesAsync has completed.
 */
using FluentValidation;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Requests
{
	public class AssignRequestCommand : ICommand
	{
		public Guid RequestId { get; set; }

		public IEnumerable<Guid> AssigneeIds { get; set; } = new List<Guid>();
	}

	public class AssignRequestCommandValidator : AbstractValidator<AssignRequestCommand>
	{
		private readonly IRepository<Company> _companyRepository;

		public AssignRequestCommandValidator(IRepository<Company> companyRepository)
		{
			_companyRepository = companyRepository;

			RuleFor(_ => _.AssigneeIds)
				.NotEmpty()
				.MustAsync(CompaniesAreAffiliates);
		}

		/// <summary>
		/// Compares matching affiliates with distinct ids, so duplicates collapse: [A, A, B] with
		/// both affiliates gives 2 == 2 and passes, while a non-affiliate or unknown B gives 1 != 2
		/// and fails.
		/// </summary>
		private async Task<bool> CompaniesAreAffiliates(IEnumerable<Guid> assignessIds, CancellationToken cancellationToken)
		{
			return (await _companyRepository.GetAllAsync(c =>
				assignessIds.Contains(c.Id)
				&& c.CompanyType == CompanyType.Affiliate)).Count() == assignessIds.Distinct().Count();
		}
	}

	internal class AssignRequestCommandHandler : ICommandHandler<AssignRequestCommand>
	{
		private readonly IRepository<AccessRequest> _repository;
		private readonly IRepository<User> _userRepository;
		private readonly IRepository<Company> _companiesRepository;
		private readonly UserManager<User> _userManager;
		private readonly IJobManager _jobManager;
		private readonly ICurrentUserIdentity _currentUserIdentity;
		private readonly IEmailTemplateRepository _emailTemplateRepository;
		private readonly IUnitOfWork _unitOfWork;

		public AssignRequestCommandHandler(
			IRepository<AccessRequest> repository,
			IRepository<User> userRepository,
			IJobManager jobManager,
			ICurrentUserIdentity currentUserIdentity,
			IEmailTemplateRepository emailTemplateRepository,
			IRepository<Company> companiesRepository,
			UserManager<User> userManager,
			IUnitOfWork unitOfWork)
		{
			_repository = repository;
			_userRepository = userRepository;
			_currentUserIdentity = currentUserIdentity;
			_emailTemplateRepository = emailTemplateRepository;
			_jobManager = jobManager;
			_companiesRepository = companiesRepository;
			_userManager = userManager;
			_unitOfWork = unitOfWork;
		}

		public async Task<CommandResult> Handle(AssignRequestCommand command, CancellationToken cancellationToken)
		{
			var request = await _repository.GetByIdAsync(command.RequestId);

			var companies = await _companiesRepository
				.GetAllAsync(c => command.AssigneeIds.Contains(c.Id));
			// Must run before the created-user step, which copies the request's CompanyAssignments
			// as set here.
			request.AssignToCompanies(companies);

			// Only the first entry of CreatedUsers is updated; it is loaded through UserManager by
			// its id as a string.
			if(request.CreatedUsers.Count>0)
			{
				var user = await _userManager.FindByIdAsync(request.CreatedUsers
				.First().Id.ToString());
				user.AssignToCompanies(request.CompanyAssignments);
			}


			// Persisting before the emails means that if the save throws, no notification is
			// queued.
			await _unitOfWork.SaveChangesAsync();

			// Recipients are all users whose Company.Id is among the assignee ids, not only one
			// contact per company.
			var assignees = await _userRepository.GetAllAsync(u => command.AssigneeIds.Contains(u.Company.Id));

			// SendEmail calls run concurrently, and each one fetches the template on its own.
			await Task.WhenAll(assignees.Select(employee => SendEmail(GetTemplateValues(request, employee), employee)));

			return CommandResult.Success();
		}

		private async Task SendEmail(Dictionary<string, string> values, User user)
		{
			var template = await _emailTemplateRepository.GetByNameAsync("assigned_request");
			// The recipient's LastName is used as the display name.
			var employee = new EmailAddress(user.Email, user.LastName);
			var message = new EmailMessage(
				"New Access Request Assigned to Your Company",
				template,
				values,
				employee);

			_jobManager.Enqueue(message);
		}

		/// <summary>
		/// Only first_name varies by recipient; for example, a request from "Jo" "Lee" gives
		/// client_name "Jo Lee" in every message.
		/// </summary>
		private Dictionary<string, string> GetTemplateValues(AccessRequest request, User employee)
		{
			var dictionary = new Dictionary<string, string>
			{
				{ "link", GenerateUrl() },
				{ "client_name", request.FirstName + " " + request.LastName },
				{ "first_name", employee.FirstName },
				{ "company_name", request.CompanyName }
			};

			return dictionary;
		}

		/// <summary>
		/// Builds an absolute URL for the "requests" path through the current user identity.
		/// </summary>
		private string GenerateUrl()
		{
			return _currentUserIdentity.GetAbsoluteUrl("requests");
		}
	}


}
