/*
 * Wraps the identifier of a request to accept in a command object that implements the shared
 * ICommand interface.
 */
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Requests
{
    public class AcceptRequestCommand : ICommand
    {
        /// <summary>
        /// Assigned only in the constructor and read-only afterwards.
        /// </summary>
        public Guid Id { get; }

        public AcceptRequestCommand(Guid id)
        {
            Id = id;
        }
    }
}
