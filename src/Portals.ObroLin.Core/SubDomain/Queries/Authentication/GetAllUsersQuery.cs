/*
 * Defines the request shapes for the full and lightweight user listings, plus the full user
 * projection. Its FromDomain flattens role membership, company type and two user flags into a
 * single Roles list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Authentication.ValueObjects;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Queries.Authentication
{
    public class GetAllUsersQuery : IQuery<IEnumerable<UserDto>>
    {
        public Guid? CompanyId { get; set; }

        public UserFieldName FieldName { get; set; }

        public string Value { get; set; }

        public CompanyType CompanyType { get; set; }

        public string Role { get; set; }
    }

    /// <summary>
    /// The lightweight request has no FieldName; its handler searches Value across email and full
    /// name together.
    /// </summary>
    public class GetAllMiniUsersQuery : IQuery<IEnumerable<MiniUserDto>>
    {
        public Guid? CompanyId { get; set; }

        public string Value { get; set; }

        public CompanyType CompanyType { get; set; }

        public string Role { get; set; }
    }

    public class UserDto
    {
        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string Email { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public Address Address { get; set; }

        public bool IsSubscripedToNews { get; set; }

        public bool? IsEnabled { get; set; }

        public string AssignedColor { get; set; }

        public IEnumerable<string> Roles { get; set; }

        public CompanyDto Company { get; set; }

        public bool IsInvestor { get; set; }

        public AccessRequestDto CreatedByRequest { get; set; }

        /// <summary>
        /// Builds Roles in a fixed order: role names from UserRoles, then the company type name,
        /// then investor, then company-admin. A user in role admin whose company type is X and who
        /// is an investor ends with [admin, X, investor].
        /// </summary>
        public static UserDto FromDomain(User user)
        {
            var roles = user.UserRoles.Select(ur => ur.Role.Name).ToList();

            if (user.Company != null)
            {
                // The enum member name is used as-is, so its casing follows the enum rather than
                // the lowercase role keys.
                roles.Add(user.Company.CompanyType.ToString());
            }

            // investor and company-admin are the same keys the lightweight listing accepts as
            // Role, so these flags read as roles to callers.
            if (user.IsInvestor)
            {
                roles.Add("investor");
            }

            if (user.IsCompanyAdmin)
            {
                roles.Add("company-admin");
            }

            return new UserDto
            {
                Id = user.Id,
                Address = user.Address,
                AssignedColor = user.AssignedColor,
                Company = user.Company == null ? null : CompanyDto.FromDomain(user.Company),
                CreatedByRequest = user.CreatedByRequest == null ? null : AccessRequestDto.FromDomain(user.CreatedByRequest),
                Email = user.Email,
                FirstName = user.FirstName,
                IsEnabled = user.IsEnabled,
                IsSubscripedToNews = user.IsSubscripedToNews,
                LastName = user.LastName,
                IsInvestor = user.IsInvestor,
                Roles = roles,
                Title = user.Title
            };
        }

        /// <summary>
        /// Computed rather than stored. Null parts concatenate as empty, so a missing last name
        /// yields "Ann " with a trailing space.
        /// </summary>
        public string FullName
        {
            get { return FirstName + " " + LastName; }
        }
    }
}
