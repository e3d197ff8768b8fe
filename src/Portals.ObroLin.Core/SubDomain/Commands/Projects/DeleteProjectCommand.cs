/*
 * Holds the Guid of the project to delete in a command object that implements ICommand.
 */
using System;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Commands.Projects
{
    public class DeleteProjectCommand : ICommand
    {
        public DeleteProjectCommand(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Get-only, so the constructor is the one place the id is set.
        /// </summary>
        public Guid Id { get; }
    }
}
