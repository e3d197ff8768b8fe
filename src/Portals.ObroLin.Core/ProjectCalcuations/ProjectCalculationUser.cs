/*
 * Models an invited participant of a project calculation, optionally linked to a registered User,
 * with contact details and a fresh random token for each new instance. The Owner, GC and Factory
 * subclasses tell the roles apart only by their type. The Update extension merges an incoming
 * invitation into an existing one and reports whether the invited person changed.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using System;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class ProjectCalculationUser : JoinWithId, IUserInvitation, IAggregateRoot
    {
        public Guid? UserId { get; set; }
        public virtual User User { get; set; }

        public Guid ProjectCalculationId { get; set; }
        public virtual ProjectCalculation ProjectCalculation { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }

        /// <summary>
        /// ProjectName is always null for this type.
        /// </summary>
        public string ProjectName => null;

        public string Token { get; protected set; }

        public ProjectCalculationUser()
        {
            Token = Guid.NewGuid().ToString();
        }
    }

    public static class ProjectCalculationUserExtensions
    {
        /// <summary>
        /// A null target returns null, which clears the invitation; a null src adopts the target as
        /// new.
        /// </summary>
        public static T Update<T>(this T src, T target, out bool targetHasNewUser) where T : ProjectCalculationUser
        {
            if (target == null)
            {
                targetHasNewUser = false;
                return null;
            }

            // return existing target value
            if (src == null)
            {
                targetHasNewUser = true;
                return target;
            }

            // The invitee counts as changed when the linked user id or the case-sensitive email
            // differs.
            targetHasNewUser = src.UserId != target.UserId || src.Email != target.Email;

            // Only identity and contact fields are copied, so src keeps its Id, Token and project
            // link.
            src.UserId = target.UserId;
            src.FirstName = target.FirstName;
            src.LastName = target.LastName;
            src.Email = target.Email;
            src.CompanyName = target.CompanyName;
            return src;
        }
    }

    public class ProjectCalculationOwner : ProjectCalculationUser
    {
    }

    public class ProjectCalculationGC : ProjectCalculationUser
    {
    }

    public class ProjectCalculationFactory : ProjectCalculationUser
    {
    }
}
