/*
 * Handles a project update command. It loads the project, maps the command's other assignees to
 * existing-user or new-user assignees, and loads the assigned user when an id is given. It then
 * passes every value to the project's UpdateValues and saves through the unit of work before
 * reporting success.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.SharedKernel.Domain.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Commands.Projects
{
    internal partial class UpdateProjectCommandHandler
    {
        public async Task<CommandResult> Handle(UpdateProjectCommand c, CancellationToken cancellationToken)
        {
            var project = await _repository.GetByIdAsync(c.Id);

            // Select is deferred, so the assignee objects are only built when the sequence is
            // enumerated, for example inside UpdateValues, and are built again on each further
            // enumeration.
            var otherAssignees = c.OtherAssignees.Select((ass) =>
            {
                if (ass.UserId.HasValue)
                {
                    return ProjectAssignee.ForExistingUser(ass.Id, ass.UserId.Value);
                }

                return ProjectAssignee.ForNewUser(ass.Id, ass.FirstName, ass.LastName, ass.Email, ass.CompanyName, ass.Phone);
            });

            User user = null;
            // A default user id skips the lookup and passes a null user to UpdateValues.
            if (c.UserId != default)
            {
                user = await _userRepository.GetByIdAsync(c.UserId);
            }

            project.UpdateValues(c.FirstName, c.LastName, c.Email, c.CompanyName, c.ProjectName, c.Phone, c.Status,
                c.IframeCode1, c.IframeCode2, c.IframeCode3, c.Value, c.PanelTicketDirectoryIFrame, user, otherAssignees);

            await _unitOfWork.SaveChangesAsync();

            return CommandResult.Success();
        }
    }
}
