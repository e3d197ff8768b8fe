/*
 * Carries the identifier of a report to delete as a MediatR request that is answered with a
 * CommandResult.
 */
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Analytics
{
    public class DeleteReportCommand : ICommand, IRequest<CommandResult>
    {
        public DeleteReportCommand(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Get-only, so the constructor fixes it.
        /// </summary>
        public Guid Id { get;  }

    }
}
