/*
 * Aggregate root for a client project: contact details, embed codes, a value, a status and the
 * users assigned to it. Two factories cover a client without an account, which gets its contact
 * fields and a fresh Guid token, and one with an account, which is linked through AssignedTo
 * instead and gets no token. UpdateValues later overwrites every field except Token and reconciles
 * the extra assignees list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Extensions;

namespace Portals.ObroLin.Core.Projects
{
    public class Project : Entity, IAggregateRoot, IUserInvitation
    {
        public virtual User AssignedTo { get; set; }
        /// <summary>
        /// Exposes SerialNumber from the Entity base.
        /// </summary>
        public int Number => SerialNumber;
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Email { get; private set; }
        public string CompanyName { get; private set; }
        public string ProjectName { get; private set; }
        public string Phone { get; private set; }
        public string IframeCode1 { get; private set; }
        public string IframeCode2 { get; private set; }
        public string IframeCode3 { get; private set; }
        public decimal Value { get; private set; }
        public string PanelTicketDirectoryIFrame { get; private set; }
        public string Token { get; private set; }
        /// <summary>
        /// Defaults to OnHold for instances made through the parameterless constructor; both
        /// factories set it explicitly.
        /// </summary>
        public ProjectStatus Status { get; private set; } = ProjectStatus.OnHold;
        /// <summary>
        /// Private, so changed only inside the class; callers see it through OtherAssignees as a
        /// read-only wrapper.
        /// </summary>
        private readonly List<ProjectAssignee> _otherAssignees = new List<ProjectAssignee>();
        public virtual IReadOnlyCollection<ProjectAssignee> OtherAssignees => _otherAssignees.AsReadOnly();

        protected Project() { }
        /// <summary>
        /// ToList copies the incoming sequence, so later changes to the caller's collection don't
        /// affect the project; a null sequence throws ArgumentNullException.
        /// </summary>
        protected Project(IEnumerable<ProjectAssignee> otherAssignees) => _otherAssignees = otherAssignees.ToList();

        /// <summary>
        /// The token is a new Guid string, so each project created here gets a distinct token;
        /// AssignedTo stays unset.
        /// </summary>
        public static Project ForNewUser(
            string FirstName, string LastName, string Email,
            string CompanyName, string ProjectName, string Phone,
            ProjectStatus Status, 
            string IframeCode1,
            string IframeCode2,
            string IframeCode3,
            string panelTicketDirectoryIFrame,
            decimal value,
            IEnumerable<ProjectAssignee> otherAssignees) => new Project(otherAssignees)
            {
                FirstName = FirstName, LastName = LastName, Email = Email, CompanyName = CompanyName,
                ProjectName = ProjectName, Phone = Phone,
                Status = Status,
                IframeCode1 = IframeCode1,
                IframeCode2 = IframeCode2,
                IframeCode3 = IframeCode3,
                Value = value,
                PanelTicketDirectoryIFrame = panelTicketDirectoryIFrame,
                Token = Guid.NewGuid().ToString()
            };

        /// <summary>
        /// Leaves FirstName, LastName, Email, CompanyName, Phone and Token null.
        /// </summary>
        public static Project ForExistingUser(
            User user,
            string ProjectName, ProjectStatus Status,
            string IframeCode1,
            string IframeCode2,
            string IframeCode3,
            string panelTicketDirectoryIFrame,
            decimal value,
            IEnumerable<ProjectAssignee> otherAssignees
        ) => new Project(otherAssignees)
        {
            AssignedTo = user, ProjectName = ProjectName, Status = Status,
            IframeCode1 = IframeCode1,
            IframeCode2 = IframeCode2,
            IframeCode3 = IframeCode3,
            Value = value,
            PanelTicketDirectoryIFrame = panelTicketDirectoryIFrame
        };

        /// <summary>
        /// Also fills the contact fields for projects made via ForExistingUser, and replaces
        /// AssignedTo with whatever is passed, null included; Token is never touched.
        /// </summary>
        public void UpdateValues(
            string firstName, string lastName, string email, string companyName,
            string projectName, string phone, ProjectStatus status, string iframeCode1,
            string iframeCode2,
            string iframeCode3,
            decimal value,
            string panelTicketDirectoryIFrame,
            User assignedTo,
            IEnumerable<ProjectAssignee> otherAssignees
            )
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            CompanyName = companyName;
            ProjectName = projectName;
            Phone = phone;
            Status = status;
            IframeCode1 = iframeCode1;
            IframeCode2 = iframeCode2;
            IframeCode3 = iframeCode3;
            Value = value;
            PanelTicketDirectoryIFrame = panelTicketDirectoryIFrame;
            AssignedTo = assignedTo;

            // ComplexUpdate matches current and incoming assignees by Id; the three trailing
            // arguments are passed as null.
            this._otherAssignees.ComplexUpdate(
                otherAssignees,
                ass => ass.Id,
                null, null, null);
        }
    }
}
