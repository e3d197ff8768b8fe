/*
 * Stages of a product quote, from submission through review to quoted.
 */
using MediatR;

namespace Portals.ObroLin.Core.ProductQuotes
{
    public enum ProductQuoteStatus { Submitted = 1, UnderReview = 2, Quoted = 3 }
}
