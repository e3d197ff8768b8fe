/*
 * Carries a user id and an email confirmation token, the same pair that the confirmation link
 * holds.
 */
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class ConfirmEmailCommand : ICommand
    {
        public Guid Id { get; set; }
        public string Token { get; set; }
    }
}
