/*
 * Creates a project for either a new contact or an existing user, saves it, and then queues
 * invitation emails. A default UserId means the contact fields describe someone without an
 * account. Otherwise the chosen user becomes the assignee. Each extra assignee is likewise either
 * an existing user or a new contact. People without an account get the "new_project_NU" template
 * with a complete-registration link built from a token. Existing users get "new_project_EU" with a
 * link to the project page. Emails go out only after the save, one at a time.
 */
using MediatR;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.SubDomain.Commands.Projects
{
    internal class CreateProjectCommandHandler : ICommandHandler<CreateProjectCommand>
    {
        private readonly IRepository<Project> _repository;
        private readonly IRepository<User> _userRepository;
        private readonly IJobManager _jobManager;
        private readonly IEmailTemplateRepository _emailTemplateRepository;
        private readonly ICurrentUserIdentity _currentUserIdentity;

        private readonly IUnitOfWork _unitOfWork;

        public CreateProjectCommandHandler(
            IJobManager jobManager,
            IEmailTemplateRepository emailTemplateRepository,
            ICurrentUserIdentity currentUserIdentity,
            IRepository<Project> repository,
            IRepository<User> userRepository,
            IUnitOfWork unitOfWork)
        {
            _jobManager = jobManager;
            _emailTemplateRepository = emailTemplateRepository;
            _currentUserIdentity = currentUserIdentity;

            _repository = repository;
            _userRepository = userRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(CreateProjectCommand c, CancellationToken cancellationToken)
        {
            // Lazy mapping, enumerated when the Project factory consumes it. An entry with a
            // UserId becomes an existing-user assignee, and all others keep their typed contact
            // details.
            var otherAssignees = c.OtherAssignees.Select((ass) =>
            {
                if (ass.UserId.HasValue)
                {
                    return ProjectAssignee.ForExistingUser(ass.Id, ass.UserId.Value);
                }

                return ProjectAssignee.ForNewUser(ass.Id, ass.FirstName, ass.LastName, ass.Email, ass.CompanyName, ass.Phone);
            });

            Project newProject;
            // A default UserId means no user was chosen, so the project stores the typed name,
            // email, company and phone.
            if (c.UserId== default)
            {
                newProject = Project.ForNewUser(c.FirstName, c.LastName, c.Email, c.CompanyName,
                    c.ProjectName, c.Phone, c.Status, c.IframeCode1, c.IframeCode2, c.IframeCode3,
                    c.PanelTicketDirectoryIFrame, c.Value, otherAssignees: otherAssignees);

            }
            else
            {
                var user = await _userRepository.GetByIdAsync(c.UserId);
                newProject = Project.ForExistingUser(user, c.ProjectName, c.Status, c.IframeCode1, c.IframeCode2, c.IframeCode3,
                    c.PanelTicketDirectoryIFrame, c.Value, otherAssignees: otherAssignees);
            }

            _repository.Add(newProject);
            // Saving comes first because the links read the project's Id and Token and the
            // recipients from the stored assignees.
            await _unitOfWork.SaveChangesAsync();

            // These three locals are reused for the main recipient and then for each extra
            // assignee.
            string templateName, userEmail, userLastName;

            // A null AssignedTo marks a project created for a new contact, so mail goes to the
            // email stored on the project.
            if (newProject.AssignedTo == null)
            {
                userEmail = newProject.Email;
                userLastName = newProject.LastName;
                templateName = "new_project_NU";
            }
            else 
            {
                userEmail = newProject.AssignedTo.Email;
                userLastName = newProject.AssignedTo.LastName;
                templateName = "new_project_EU";
            }

            await SendEmail(GetTemplateValues(newProject), userEmail, userLastName, templateName);

            // Iterates the project's stored assignees. Each one is mailed in turn, and each send
            // is awaited before the next.
            foreach (var otherAssignee in newProject.OtherAssignees)
            {
                if (otherAssignee.User == null)
                {
                    userEmail = otherAssignee.Email;
                    userLastName = otherAssignee.LastName;
                    templateName = "new_project_NU";
                }
                else
                {
                    userEmail = otherAssignee.User.Email;
                    userLastName = otherAssignee.User.LastName;
                    templateName = "new_project_EU";
                }

                await SendEmail(GetTemplateValues(otherAssignee, newProject.Id), userEmail, userLastName, templateName);
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// Looks up the named template on each call and queues the message for a background job
        /// rather than sending it directly.
        /// </summary>
        private async Task SendEmail(Dictionary<string, string> values, string email, string lastName, string templateName) 
        {
            var emailBody = await _emailTemplateRepository.GetByNameAsync(templateName);
            var emailAddress = new EmailAddress(email, lastName);

            var emailMessage = new EmailMessage("New Project Assigned to your Email at ObroLin Portal",
                emailBody, values, emailAddress);

            _jobManager.Enqueue(emailMessage);
        }

        /// <summary>
        /// A new contact gets a complete-registration link built from the project token. An
        /// existing user gets a link to the project page. For example, for project Id X the link
        /// target is "projects/X".
        /// </summary>
        private Dictionary<string, string> GetTemplateValues(Project project)
        {
            var url = project.AssignedTo == null ? 
                _currentUserIdentity.GetAbsoluteUrl("auth/complete-registration/" + project.Token) :
                _currentUserIdentity.GetAbsoluteUrl($"projects/{project.Id}");

            return new Dictionary<string, string>
            {
                { "link", url },
                { "first_name", project.AssignedTo?.FirstName ?? project.FirstName},
            };
        }

        /// <summary>
        /// Mirrors the project overload for an extra assignee. The registration link uses the
        /// assignee's own token, and the project Id is passed in to build the page link.
        /// </summary>
        private Dictionary<string, string> GetTemplateValues(ProjectAssignee projectAssignee, System.Guid projectId)
        {
            var url = projectAssignee.User == null ? _currentUserIdentity.GetAbsoluteUrl("auth/complete-registration/" + projectAssignee.Token) : _currentUserIdentity.GetAbsoluteUrl($"projects/{projectId}");

            return new Dictionary<string, string>
            {
                { "link", url },
                { "first_name", projectAssignee.User?.FirstName ?? projectAssignee.FirstName },
            };
        }
    }
}
