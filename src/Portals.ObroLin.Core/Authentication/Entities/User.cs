/*
 * Models a portal account on top of ASP.NET Core Identity's user. It adds names, an address,
 * company links, investor and enabled flags, audit fields, and per-user lists of favorite and
 * downloaded detail items. The favorite and download lists are private List fields exposed only as
 * read-only views, so they change only through FavoriteItem, UnfavoriteItem and DownloadItem,
 * which create the join objects. Company assignments and roles are replaced in bulk through the
 * ComplexUpdate extension.
 */
using MediatR;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Events;
using Portals.ObroLin.Core.Authentication.ValueObjects;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.Core.Authentication.Entities
{
    public class User : IdentityUser<Guid>, IAggregateRoot, IHaveAudits
    {
        /// <summary>
        /// Backing list for FavoriteDetailItems. It is written only by FavoriteItem and
        /// UnfavoriteItem, so every entry is created with this user.
        /// </summary>
        private readonly List<FavoriteDetailItem> _favoriteDetailItems = new List<FavoriteDetailItem>();
        private readonly List<DownloadedDetailItem> _downloadedDetailItems = new List<DownloadedDetailItem>();
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }

        public virtual Address Address { get; set; }
        public virtual ICollection<UserRole> UserRoles { get; } = new HashSet<UserRole>();
        public virtual ICollection<UserCompanyAssignment> UserCompanyAssignments { get; private set; } = new HashSet<UserCompanyAssignment>();
        public bool IsSubscripedToNews { get; set; }
        /// <summary>
        /// The private setter means this changes only through the constructor or SetIsInvestor.
        /// IsEligibaleForOtherRoles reads it.
        /// </summary>
        public bool IsInvestor { get; private set; }
        /// <summary>
        /// Nullable, so it can hold no value as well as true or false. The full constructor always
        /// stores a definite bool.
        /// </summary>
        public bool? IsEnabled { get; set; }

        public bool IsPolicyAgreedOn { get; set; }
        public bool IsCompanyAdmin { get; set; }

        public string AssignedColor { get; set; }

        /// <summary>
        /// AsReadOnly wraps the backing list without copying it, so later changes made through
        /// FavoriteItem show up in this view.
        /// </summary>
        public virtual IReadOnlyCollection<FavoriteDetailItem> FavoriteDetailItems => _favoriteDetailItems.AsReadOnly();
        public virtual ICollection<ProjectCalculationOwner> OwnedProjectCalcs { get; set; }
        public virtual ICollection<ProjectCalculationFactory> FactoryForProjectCalcs { get; set; }
        public virtual ICollection<ProjectCalculationGC> GCForProjectCalcs { get; set; }
        public virtual ICollection<ProjectCalculation> CreatedProjectCalcs { get; set; }
        public virtual IReadOnlyCollection<DownloadedDetailItem> DownloadedDetailItems => _downloadedDetailItems.AsReadOnly();
        public virtual Company Company { get; set; }
        public virtual AccessRequest CreatedByRequest { get; set; }
        /// <summary>
        /// Joins the names with one space. A null FirstName concatenates as empty, so a LastName of
        /// "Lee" alone becomes " Lee".
        /// </summary>
        public string FullName => FirstName + " " + LastName;

        public DateTime CreationDate { get; protected set; }

        public DateTime? ModificationDate { get; protected set; }

        public string CreatedBy { get; protected set; }

        public string ModifiedBy { get; protected set; }

        /// <summary>
        /// Gives every user a new Guid Id before any save. The full constructor chains here, so it
        /// gets one too.
        /// </summary>
        public User()
        {
            Id = Guid.NewGuid();
        }
        /// <summary>
        /// UserName is set to the email, so the two start out identical.
        /// </summary>
        public User(string firstName, string lastName, string email, Address address, bool isSubscripedToNews, bool isInvestor, bool isEnabled, Company company) : this()
        {
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Email = email;
            this.UserName = email;
            this.Address = address;
            this.IsSubscripedToNews = isSubscripedToNews;
            this.IsInvestor = isInvestor;
            this.IsEnabled = isEnabled;
            this.Company = company;
        }

        internal void SetIsInvestor(bool isInvestor)
        {
            IsInvestor = isInvestor;
        }

        /// <summary>
        /// Builds one new UserCompanyAssignment for each request assignment, pointing at this user
        /// and that request's company. ToArray runs the projection once, so the same instances are
        /// passed on.
        /// </summary>
        public void AssignToCompanies(ICollection<RequestCompanyAssignment> requestCompanyAssignments)
        {
            UserCompanyAssignment[] updatedCollection = requestCompanyAssignments.Select(assignment =>
            {
                return new UserCompanyAssignment(this, assignment.Company);
            }).ToArray();

            // The new set is passed to ComplexUpdate together with a selector that picks each
            // entry's Company.
            UserCompanyAssignments.ComplexUpdate(updatedCollection, user => user.Company);
        }

        /// <summary>
        /// Returns true for any investor. Otherwise it returns true only when a company is set and
        /// its type is Affiliate or EngineeringPartner. For example, a non-investor whose company
        /// is Client or Unselected, or who has no company, gets false.
        /// </summary>
        internal bool IsEligibaleForOtherRoles()
        {
            var eligibaleCompanyTypes = new[] { CompanyType.Affiliate, CompanyType.EngineeringPartner };
            return IsInvestor || (Company != null && eligibaleCompanyTypes.Contains(Company.CompanyType));
        }

        /// <summary>
        /// There is no duplicate check. Favoriting the same item twice adds two entries, and
        /// UnfavoriteItem then removes both.
        /// </summary>
        internal void FavoriteItem(DetailItem item)
        {
            _favoriteDetailItems.Add(new FavoriteDetailItem(item, this));
        }


        internal void UpdateUserRoles(List<string> roles)
        {
            // The projection is lazy. Each UserRole and its new Role, with its own new Guid, is
            // built only when ComplexUpdate enumerates the sequence, using the Role selector
            // passed with it.
            IEnumerable<UserRole> userRoles = roles.Select(roleName => new UserRole() { User = this, Role = new Role(roleName) });

            UserRoles.ComplexUpdate(userRoles, userRole => userRole.Role);
        }

        internal void UnfavoriteItem(FavoriteDetailItem item)
        {
            // Matches on the wrapped DetailItem rather than the FavoriteDetailItem instance, so
            // every favorite entry for that item is removed. If none match, the list is unchanged.
            _favoriteDetailItems.RemoveAll(f => f.DetailItem.Equals(item.DetailItem));
        }

        internal void DownloadItem(DetailItem item)
        {
            // Finds an earlier download of the same item with DetailItem.Equals. A first download
            // adds an entry with DownloadTimes 1, and each later download increments it, so three
            // calls for one item leave a single entry at 3.
            DownloadedDetailItem existingDownload = DownloadedDetailItems.FirstOrDefault(d => d.DetailItem.Equals(item));
            if (existingDownload == null)
            {
                _downloadedDetailItems.Add(new DownloadedDetailItem(item, this));
            }
            else
            {
                existingDownload.IncrementDownloadTimes();
            }
        }
    }
}
