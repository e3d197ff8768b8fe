/*
 * Rejects any update to Submitted and any QuoteAmount of zero or less. Both rules apply to every
 * status update, including moves to UnderReview.
 */
using FluentValidation;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.SharedKernel.Domain.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Commands.ProductQuotes
{
    public class UpdateProductQuoteStatusCommandValidator : AbstractValidator<UpdateProductQuoteStatusCommand>
    {
        public UpdateProductQuoteStatusCommandValidator()
        {
            RuleFor(_ => _.Status).NotEqual(ProductQuoteStatus.Submitted)
                .WithMessage("Cannot manually update status to Submitted");

            RuleFor(_=>_.QuoteAmount).GreaterThan(0).WithMessage("Invalid quote amount");
        }
    }
}
