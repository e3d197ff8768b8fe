/*
 * Carries the editable fields of an existing project, addressed by Id. These are contact details,
 * status, embed codes, value, an optional existing user and a list of extra assignees. Its
 * validator requires exactly one of UserId and Email.
 */
using MediatR;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.SubDomain.Commands.Projects
{
    public class UpdateProjectCommand : ICommand
    {
        public Guid Id { get; set; }
        
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string ProjectName { get; set; }
        public string Phone { get; set; }
        public ProjectStatus Status { get; set; }
        public string IframeCode1 { get; set; }
        public string IframeCode2 { get; set; }
        public string IframeCode3 { get; set; }
        public string PanelTicketDirectoryIFrame { get; set; }

        /// <summary>
        /// A default value means no existing user is chosen, in which case Email must be supplied
        /// instead.
        /// </summary>
        public Guid UserId { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// Starts as an empty list, so an omitted value enumerates as no assignees unless it is
        /// explicitly set to null.
        /// </summary>
        public IEnumerable<CreateProjectAssignee> OtherAssignees { get; set; } = new List<CreateProjectAssignee>();
    }
}
