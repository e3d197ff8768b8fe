/*
 * Immutable ICommand message carrying one Guid, set in the constructor.
 */
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    public class DeactivateUserCommand : ICommand
    {
        public DeactivateUserCommand(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Get-only, so it cannot change after construction.
        /// </summary>
        public Guid Id { get; }
    }
}
