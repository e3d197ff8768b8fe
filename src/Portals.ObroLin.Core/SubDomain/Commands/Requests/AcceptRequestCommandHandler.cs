/*
 * Accepts an access request and emails the requester a link to finish registering. Handle loads
 * the request by id and the current user from their identity, calls Accept on the request and
 * saves the unit of work. Only then does it build the template values and queue the email. Because
 * the save comes first, a failed save throws before any message is queued. GetTemplateValues feeds
 * GenerateUrl's link into the message that SendEmail builds from the stored template.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;

namespace Portals.ObroLin.Core.SubDomain.Commands.Requests
{
    public class AcceptRequestCommandHandler : ICommandHandler<AcceptRequestCommand>
    {

        private readonly IRepository<AccessRequest> _accessRequestRepository;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IJobManager _jobManager;
        private readonly IEmailTemplateRepository _emailTemplateRepository;
        private readonly IRepository<User> _userRepository;

        public AcceptRequestCommandHandler(IRepository<AccessRequest> accessRequestRepository, IUnitOfWork unitOfWork,
        IJobManager jobManager, IEmailTemplateRepository emailTemplateRepository, ICurrentUserIdentity currentUserIdentity, IRepository<User> userRepository)
        {
            _accessRequestRepository = accessRequestRepository;
            _jobManager = jobManager;
            _emailTemplateRepository = emailTemplateRepository;
            _currentUserIdentity = currentUserIdentity;
            _unitOfWork = unitOfWork;
            _userRepository = userRepository;
        }


        public async Task<CommandResult> Handle(AcceptRequestCommand command, CancellationToken cancellationToken)
        {

            var request = await _accessRequestRepository.GetByIdAsync(command.Id);
            // Guid.Parse throws a FormatException if the identity's Id string is not a valid GUID,
            // which aborts the handler before anything is changed.
            var user = await _userRepository.GetByIdAsync(Guid.Parse(_currentUserIdentity.User.Id));

            request.Accept();

            // Persisting before the email is queued means the recipient is only sent a link for an
            // acceptance that has already been saved.
            await _unitOfWork.SaveChangesAsync();

            var values = GetTemplateValues(request, user);

            await SendEmail(request, values);

            return CommandResult.Success();
            
        }


        private async Task SendEmail(AccessRequest request, Dictionary<string,string> values) {

            // The template is looked up by the fixed name "accept_request", so the stored template
            // must use that exact name.
            var templateSource = await _emailTemplateRepository.GetByNameAsync("accept_request");


            EmailAddress receiver = new EmailAddress(request.Email, request.LastName);

            var msg = new EmailMessage("ObroLin Detial Library Access", templateSource, values, receiver);

            // Enqueue is not awaited, so Handle returns success as soon as the message is handed
            // to the job manager, not once it is delivered.
            _jobManager.Enqueue(msg);
        }

        /// <summary>
        /// The two fixed keys cannot collide, so Dictionary.Add never throws a duplicate-key error
        /// here.
        /// </summary>
        private Dictionary<string, string> GetTemplateValues(AccessRequest request, User user) {
            Dictionary<string, string> values = new Dictionary<string, string>();

            values.Add("first_name", request.FirstName);
            values.Add("link", GenerateUrl(request.Token));

            return values;
        }

        /// <summary>
        /// For example, token "abc" becomes the relative path "auth/complete-registration/abc",
        /// which the identity then resolves to an absolute URL.
        /// </summary>
        private string GenerateUrl(string token) {

            return _currentUserIdentity.GetAbsoluteUrl($"auth/complete-registration/{token}");

        }
    }
}
