/*
 * Carries the editable fields of an existing user for an update: names, email, address, roles,
 * flags and an optional company. The validator requires the password only when UpdatePassword is
 * set.
 */
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class UpdateUserCommand : ICommand
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public AddressDto Address { get; set; }
        /// <summary>
        /// Fixed at false, so this command never asks for a confirmation email through this
        /// property.
        /// </summary>
        public bool SendConfirmationEmail => false;
        public bool IsSubscribedToNews { get; set; }
        public IEnumerable<string> OtherRoles { get; set; }

        public bool UpdatePassword { get; set; }
        public bool IsInvestor { get; set; }
        public bool IsCompanyAdmin { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsAdmin { get; set; }
        public Guid? CompanyId{ get; set; }
    }
}
