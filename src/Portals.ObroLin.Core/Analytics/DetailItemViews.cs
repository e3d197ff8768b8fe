/*
 * Keeps view or download tallies for one detail item, linked through DetailItemId.
 */
using Portals.ObroLin.Core.DetailLibrary.Entities;
using System;

namespace Portals.ObroLin.Core.Analytics
{
    public class DetailItemViews : EntityViews
    {
        public Guid DetailItemId { get; set; }
        public virtual DetailItem DetailItem { get; set; }
    }
}
