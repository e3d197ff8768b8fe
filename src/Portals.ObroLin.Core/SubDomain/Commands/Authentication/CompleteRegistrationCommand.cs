/*
 * Defines the data for finishing a registration identified by Token. The validator requires the
 * token, a password, a title and a complete address, and checks the address with the same rules
 * used when adding a user.
 */
using FluentValidation;
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class CompleteRegistrationCommand : ICommand
    {
        public string Token { get; set; }

        public AddressDto Address { get; set; }
        public string Password { get; set; }
        public string Title { get; set; }
    }

    public class CompleteRegistrationCommandValidator : AbstractValidator<CompleteRegistrationCommand>
    {
        public CompleteRegistrationCommandValidator()
        {
            RuleFor(_ => _.Token).NotNull().NotEmpty();
            RuleFor(_ => _.Address).NotNull().SetValidator(new CreatedAddressDtoValidator());
            RuleFor(_ => _.Password).NotNull().NotEmpty();
            RuleFor(_ => _.Title).NotNull().NotEmpty();
        }
    }
}
