/*
 * Wraps one Guid in an immutable MediatR request; sending it through a mediator yields a
 * CommandResult.
 */
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class ActivateUserCommand : ICommand, IRequest<CommandResult>
    {
        public ActivateUserCommand(Guid id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Get-only, so the id fixed at construction cannot change afterwards.
        /// </summary>
        public Guid Id { get; }
    }
}
