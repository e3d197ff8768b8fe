/*
 * Records a new access request submitted from a form and notifies the portal admins. The command's
 * fields carry data-annotation [Required] markers. The handler looks up the State by its code,
 * builds an AccessRequest, adds it and saves. It then queues one "new_request" email addressed to
 * every user in the "admin" role. The saved request is returned inside the success result.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Requests
{
	public class CreateRequestCommand : ICommand
	{
		/// <summary>
		/// When these attributes are evaluated, Required rejects null, empty and whitespace-only
		/// strings, because AllowEmptyStrings is false by default.
		/// </summary>
		[Required]
		public string FirstName { get; set; }
		[Required]
		public string LastName { get; set; }
		[Required]
		public string Email { get; set; }
		[Required]
		public string CompanyName { get; set; }
		/// <summary>
		/// Kept as a plain string and passed to AccessRequest unchanged.
		/// </summary>
		[Required]
		public string CompanyType { get; set; }
		[Required]
		public string ProjectName { get; set; }
		[Required]
		public string ZipCode { get; set; }
		[Required]
		public string StateCode { get; set; }
		[Required]
		public string City { get; set; }
	}

	public class CreateRequestCommandHandler : ICommandHandler<CreateRequestCommand>
	{
		private readonly IRepository<AccessRequest> _accessRequestRepository;
		private readonly IUnitOfWork _unitOfWork;
		private readonly IJobManager _jobManager;
		private readonly ICurrentUserIdentity _currentUserIdentity;
		private readonly IEmailTemplateRepository _emailTemplateRepository;
		private readonly UserManager<User> _userManager;
		private readonly IRepository<State, int> _stateRepository;

		public CreateRequestCommandHandler(
			IJobManager jobManager,
			ICurrentUserIdentity currentUserIdentity,
			IEmailTemplateRepository emailTemplateRepository,
			UserManager<User> userManager,
			IRepository<AccessRequest> accessRequestRepository,
			IRepository<State, int> stateRepostiry,
			IUnitOfWork unitOfWork)
		{
			_stateRepository = stateRepostiry;
			_currentUserIdentity = currentUserIdentity;
			_accessRequestRepository = accessRequestRepository;
			_jobManager = jobManager;
			_emailTemplateRepository = emailTemplateRepository;
			_userManager = userManager;
			_unitOfWork = unitOfWork;
		}

		public async Task<CommandResult> Handle(CreateRequestCommand command, CancellationToken cancellationToken)
		{
			// state can be null when no State has this code; the raw StateCode is passed alongside
			// it either way.
			var state = await _stateRepository.GetSingleOrDefaultAsync(s => s.Code == command.StateCode);
			var request = new AccessRequest(command.FirstName, command.LastName, command.Email, command.CompanyName,
				command.CompanyType, command.ProjectName, command.ZipCode, command.StateCode, state, command.City);

			_accessRequestRepository.Add(request);

			// The request is saved before any email work, so a failure while building or queueing
			// the email leaves it stored.
			await _unitOfWork.SaveChangesAsync();

			await SendEmail(request, GetTemplateValues(request));

			// Success carries the created entity back to the caller.
			return CommandResult.Success(request);
		}

		private async Task SendEmail(AccessRequest request, Dictionary<string, string> values)
		{
			var template = await _emailTemplateRepository.GetByNameAsync("new_request");
			// All admins share one message as its recipients; with no admins the array is empty
			// and the message is still enqueued.
			var users = (await _userManager.GetUsersInRoleAsync("admin"));
			var portalAdmins = users.Select(u => new EmailAddress(u.Email, u.LastName)).ToArray();

			var message = new EmailMessage(
				"New Access Request Submitted",
				template,
				values,
				portalAdmins);

			_jobManager.Enqueue(message);
		}

		/// <summary>
		/// There is no first_name entry, as one message serves every admin.
		/// </summary>
		private Dictionary<string, string> GetTemplateValues(AccessRequest request)
		{
			var dictionary = new Dictionary<string, string>
			{
				{ "link", GenerateUrl() },
				{ "client_name", request.FirstName + " " + request.LastName },
				{ "company_name", request.CompanyName }
			};

			return dictionary;
		}

		/// <summary>
		/// Links admins to the requests page as an absolute URL built from the current identity.
		/// </summary>
		private string GenerateUrl()
		{
			return _currentUserIdentity.GetAbsoluteUrl("requests");
		}
	}
}
