/*
 * Immutable request to start a password reset for the account with the given email address. The
 * email is set once, in the constructor.
 */
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Identity;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class SendForgotPasswordEmailCommand : ICommand
    {
        public string Email { get; }

        public SendForgotPasswordEmailCommand(string email)
        {
            Email = email;
        }
    }
}
