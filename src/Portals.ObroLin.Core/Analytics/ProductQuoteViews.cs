/*
 * Keeps view or download tallies for one product quote, linked through ProductQuoteId.
 */
using Portals.ObroLin.Core.ProductQuotes;
using System;

namespace Portals.ObroLin.Core.Analytics
{
    public class ProductQuoteViews : EntityViews
    {
        public Guid ProductQuoteId { get; set; }
        public virtual ProductQuote ProductQuote { get; set; }
    }
}
