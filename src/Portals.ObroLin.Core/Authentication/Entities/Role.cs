/*
 * Holds the role-name strings and the Identity role entity that stores them. Each Role gets a new
 * Guid when it is constructed and an upper-cased normalized name, and User.UpdateUserRoles builds
 * Role objects from these names.
 */
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using System;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.Authentication.Entities
{
    public static class RoleNames
    {
        public const string NewUser = "new-user";
        public const string HasPreRegistration = "has-pre-registration";
        public const string Client = "client";
        public const string Affiliate = "affiliate";
        public const string EngineeringPartner = "engineering-partner";
        public const string Admin = "admin";
        public const string Investor = "investor";
        public const string PLManager = "product-lead-manager";
        public const string DLEditor = "detail-library-editor";
        public const string EPManager = "engineering-proposal-manager";
        public const string CompanyAdmin = "company-admin";
    }
    public class Role : IdentityRole<Guid>, IAggregateRoot
    {
        public virtual ICollection<UserRole> UserRoles { get; set; } = new HashSet<UserRole>();

        protected Role()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// name must not be null because ToUpper is called on it. For example, "company-admin" gets
        /// the NormalizedName "COMPANY-ADMIN".
        /// </summary>
        public Role(string name) : base(name)
        {
            Id = Guid.NewGuid();
            Name = name;
            NormalizedName = name.ToUpper();
        }
    }
}
