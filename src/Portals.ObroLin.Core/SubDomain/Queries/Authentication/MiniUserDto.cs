/*
 * Holds a compact user view built either from a User entity or from a user invitation. FromDomain
 * maps a null user to null and reads the company name through a null-conditional, while
 * FromUserInvitation sets no Id or Phone, leaving UserId null too.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using System;

namespace Portals.ObroLin.Core.SubDomain.Queries.Authentication
{
    public class MiniUserDto
    {
        public Guid? Id { get; set; }

        public Guid? UserId => Id;
            
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }
        
        public string Phone { get; set; }
        
        public string CompanyName { get; set; }
        
        /// <summary>
        /// Joins with a single space even when a part is null, e.g. only a first name yields that
        /// name followed by a trailing space.
        /// </summary>
        public string FullName => $"{FirstName} {LastName}";

        public static MiniUserDto FromDomain(User user)
        {
            if (user == null)
            {
                return null;
            }

            return new MiniUserDto
            {
                Id = user.Id,
                Email = user.Email,
                FirstName = user.FirstName,
                LastName = user.LastName,
                CompanyName = user.Company?.Name,
                Phone = user.PhoneNumber
            };
        }
        
        /// <summary>
        /// Unlike FromDomain there is no null check, so a null invitation throws a
        /// NullReferenceException.
        /// </summary>
        public static MiniUserDto FromUserInvitation(IUserInvitation invitation)
        {
            return new MiniUserDto
            {
                Email = invitation.Email,
                FirstName = invitation.FirstName,
                LastName = invitation.LastName,
                CompanyName = invitation.CompanyName,
            };
        }
    }
}
