/*
 * Links one user to one favorited detail item. User.FavoriteItem creates these entries, and
 * User.UnfavoriteItem removes them by matching the DetailItem.
 */
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using System;

namespace Portals.ObroLin.Core.Authentication.Entities
{
    public class FavoriteDetailItem : Join
    {
        private Guid UserId { get; set; }
        public Guid DetailItemId { get; private set; }
        
        public virtual DetailItem DetailItem { get; private set; }
        public virtual User User { get; private set; }

        protected FavoriteDetailItem() { }
        /// <summary>
        /// Only the navigations are set here. DetailItemId and UserId are not assigned by this
        /// constructor.
        /// </summary>
        public FavoriteDetailItem(DetailItem detailItem, User user)
        {
            DetailItem = detailItem;
            User = user;
        }
       
    }
}
