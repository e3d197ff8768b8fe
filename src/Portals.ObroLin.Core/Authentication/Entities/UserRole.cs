/*
 * Identity's user-role join, extended with navigations to the User and Role objects.
 */
using Microsoft.AspNetCore.Identity;
using System;

namespace Portals.ObroLin.Core.Authentication.Entities
{
    public class UserRole :IdentityUserRole<Guid>
    {
        public virtual User User { get; set; }
        public virtual Role Role { get; set; }

        public UserRole()
        {

        }
    }
}
