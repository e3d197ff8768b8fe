/*
 * Answers the "all projects" query with projects mapped to flat DTOs, limited by the caller's
 * roles. The handler loads the current user by the identity's id. It then reads either every
 * project or only those the user is assigned to, and maps each project through
 * ProjectDto.FromDomain. That mapping in turn maps the extra assignees through
 * ProjectAssigneeDto.FromDomain. The contact fields on a project DTO come from the assigned user
 * when there is one, and otherwise from the project itself.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.Core.SubDomain.Queries.Authentication;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Queries.Projects
{
    public class GetAllProjectsQuery : IQuery<IEnumerable<ProjectDto>>
    {
    }

    public class ProjectDto
    {
        public Guid Id { get; set; }
        public MiniUserDto AssignedTo { get; set; }
        public IEnumerable<ProjectAssigneeDto> OtherAssignees { get; set; }
        public int Number { get; set; }
        public string Phone { get; set; }
        public ProjectStatus Status { get; set; }
        public string IframeCode1 { get; set; }
        public string IframeCode2 { get; set; }
        public string IframeCode3 { get; set; }
        public string PanelTicketDirectoryIFrame { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string ProjectName { get; set; }
        public decimal Value { get; set; }

        /// <summary>
        /// Takes the name, phone, email and company from the assigned user if set, otherwise from
        /// the project's own fields. For example, a project with no AssignedTo and FirstName "Jo"
        /// yields FirstName "Jo". Once a user is assigned, the user's FirstName is used instead.
        /// The assigned user's CompanyName is null when that user has no Company.
        /// </summary>
        public static ProjectDto FromDomain(Project project)
        {
            string phone, companyName, lastName, firstName, email;
            var assignedTo = project.AssignedTo;
            if (assignedTo is null)
            {
                firstName = project.FirstName;
                lastName = project.LastName;
                phone = project.Phone;
                companyName = project.CompanyName;
                email = project.Email;
            }else
            {
                firstName = assignedTo.FirstName;
                lastName = assignedTo.LastName;
                phone = assignedTo.PhoneNumber;
                companyName = assignedTo.Company?.Name;
                email = assignedTo.Email;
            }
            return new ProjectDto
            {
                Id = project.Id,
                AssignedTo = MiniUserDto.FromDomain(assignedTo),
                OtherAssignees = project.OtherAssignees.Select(ProjectAssigneeDto.FromDomain),
                CompanyName = companyName,
                LastName = lastName,
                FirstName = firstName,
                Email = email,
                IframeCode1 = project.IframeCode1,
                IframeCode2 = project.IframeCode2,
                IframeCode3 = project.IframeCode3,
                Value = project.Value,
                PanelTicketDirectoryIFrame = project.PanelTicketDirectoryIFrame,
                Number = project.Number,
                Phone = phone,
                ProjectName = project.ProjectName,
                Status = project.Status
            };
        }
    }



    public class ProjectAssigneeDto
    {
        public Guid Id { get; set; }
        public MiniUserDto User { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string Phone { get; set; }

        /// <summary>
        /// Copies the assignee's own contact fields as they are. The linked User is mapped
        /// separately into User and does not override them.
        /// </summary>
        public static ProjectAssigneeDto FromDomain(ProjectAssignee ass)
        {
            return
            new ProjectAssigneeDto
            {
                Id = ass.Id,
                CompanyName = ass.CompanyName,
                Email = ass.Email,
                FirstName = ass.FirstName,
                LastName = ass.LastName,
                Phone = ass.Phone,
                User = MiniUserDto.FromDomain(ass.User)
            };
        }


    }

    internal class GetAllProjectsQueryHandler : IQueryHandler<GetAllProjectsQuery, IEnumerable<ProjectDto>>
    {
        private readonly IRepository<Project> _repository;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IRepository<User> _usersRepository;

        public GetAllProjectsQueryHandler(ICurrentUserIdentity currentUserIdentity, IRepository<User> usersRepository, IRepository<Project> repository)
        {
            _currentUserIdentity = currentUserIdentity;
            _usersRepository = usersRepository;
            _repository = repository;
        }

        /// <summary>
        /// Guid.Parse throws FormatException if the identity's user id is not a GUID string. The
        /// current user is loaded before the role check, even though only the restricted branch
        /// uses it.
        /// </summary>
        public async Task<IEnumerable<ProjectDto>> Handle(GetAllProjectsQuery request, CancellationToken cancellationToken)
        {
            var currentUser = await _usersRepository.GetByIdAsync(Guid.Parse(_currentUserIdentity.User.Id));
            // Holders of any of the three listed roles see every project. Everyone else sees a
            // project only if it is assigned to them, or if one of its other assignees has their
            // user id. Because && binds tighter than ||, the null check guards only the Equals
            // call.
            var projects = _currentUserIdentity.HasAnyRole(new[] { "admin", "engineering-partner", "product-lead-manager" }) ? await _repository.GetAllAsync() : await _repository.GetAllAsync(project => project.AssignedTo != null && project.AssignedTo.Equals(currentUser) || project.OtherAssignees.Any(ass => ass.UserId == currentUser.Id));
            // The result is a lazy projection, so each ProjectDto is built only when the caller
            // enumerates it.
            return projects.Select(ProjectDto.FromDomain);
        }
    }
}
