/*
 * Links a user, or the contact details of someone without an account, to a project as an extra
 * assignee, created through one of two factories.
 */
using System;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Helpers;

namespace Portals.ObroLin.Core.Projects
{
    public class ProjectAssignee : JoinWithId, IUserInvitation
    {
        public virtual User User { get; private set; }
        public Guid? UserId { get; private set; }

        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Email { get; private set; }
        public string CompanyName { get; private set; }
        public string Token { get; private set; }
        public string Phone { get; private set; }
        public string ProjectName => null;

        protected ProjectAssignee() { }

        /// <summary>
        /// A null or empty Guid leaves Id as the base class sets it, so callers can pass either an
        /// existing Id or none.
        /// </summary>
        protected ProjectAssignee(Guid? id) 
        {
            if (id.HasValue && id.Value != Guid.Empty)
                Id = id.Value;
        }

        public void UpdateUser(User user)
        {
            Check.NotNull(user, nameof(user));
            // Rejects the call when UserId is already set, which is always so after
            // ForExistingUser, or when the emails differ in a case-sensitive comparison; only the
            // User navigation is assigned, UserId is not.
            if (this.UserId.HasValue || user.Email != Email) 
                throw new InvalidOperationException("Cannot overrite an existing user");
            User = user;
        }

        public static ProjectAssignee ForNewUser(Guid? id, string FirstName, string LastName, string Email, string CompanyName, string Phone)
            => new ProjectAssignee(id)
            {
                FirstName = FirstName, LastName = LastName,
                Email = Email, CompanyName = CompanyName,
                Phone = Phone,
                Token = Guid.NewGuid().ToString()
            };
        /// <summary>
        /// Carries only the user id; no token or contact fields are set.
        /// </summary>
        public static ProjectAssignee ForExistingUser(Guid? id, Guid userId)
            => new ProjectAssignee(id)
            {
                UserId = userId
            };
    }
}
