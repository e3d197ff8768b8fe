/*
 * Carries the identifier of a work-in-progress report to delete as a MediatR request answered with
 * a CommandResult.
 */
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Analytics
{
    public class DeleteWorkInProgressReportCommand : ICommand, IRequest<CommandResult>
    {
        public DeleteWorkInProgressReportCommand(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Get-only, fixed when constructed.
        /// </summary>
        public Guid Id { get; }

    }
}
