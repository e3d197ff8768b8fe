/*
 * Counts how often one user downloaded one detail item. User.DownloadItem creates an entry on the
 * first download and calls IncrementDownloadTimes on later downloads of the same item.
 */
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using System;

namespace Portals.ObroLin.Core.Authentication.Entities
{
    public class DownloadedDetailItem : Join
    {
        private Guid UserId { get; set; }
        public Guid DetailItemId { get; private set; }
        public int DownloadTimes { get; private set; }
        
        public virtual DetailItem DetailItem { get; private set; }
        public virtual User User { get; private set; }

        protected DownloadedDetailItem() { }
        public DownloadedDetailItem(DetailItem detailItem, User user)
        {
            DetailItem = detailItem;
            User = user;
            // Starts at 1 because the only place that creates an entry is a download.
            DownloadTimes = 1;
        }

        public void IncrementDownloadTimes()
        {
            DownloadTimes++;
        }
    }
}
