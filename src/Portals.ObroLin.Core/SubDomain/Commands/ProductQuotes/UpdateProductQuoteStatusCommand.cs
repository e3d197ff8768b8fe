/*
 * Carries the Id of a quote together with the new status and quote amount to apply to it.
 */
using MediatR;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.SharedKernel.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.ProductQuotes
{
    public class UpdateProductQuoteStatusCommand : ICommand
    {
        public Guid Id { get; set; }
        public ProductQuoteStatus Status { get; set; }
        public decimal QuoteAmount { get; set; }
    }
}
