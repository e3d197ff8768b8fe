/*
 * Maps a domain user into the small user view shown on an access request, including company name,
 * enabled flag and address.
 */
using System;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.SubDomain.Commands.Authentication;

namespace Portals.ObroLin.Core.SubDomain.Queries.Requests
{
    public class UserForAccessRequest
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string Email { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Computed on each read and never stored. FirstName "Jo" and LastName "Kim" give "Jo Kim".
        /// </summary>
        public string FullName => FirstName + " " + LastName;
        public string CompanyName { get; set; }
        public bool? IsEnabled { get; set; }
        public AddressDto Address { get; set; }


        /// <summary>
        /// Returns null for a null user, which covers access requests with no created users.
        /// CompanyName is null when the user has no Company.
        /// </summary>
        public static UserForAccessRequest FromDomain(User user)
        {
            if (user == null) return null;
            return new UserForAccessRequest
            {
                Id = user.Id,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Email = user.Email,
                CompanyName = user.Company?.Name,
                IsEnabled = user.IsEnabled,
                Address = AddressDto.FromDomain(user.Address)
            };
        }
    }
}
