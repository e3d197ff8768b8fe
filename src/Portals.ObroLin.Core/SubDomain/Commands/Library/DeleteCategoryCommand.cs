/*
 * Immutable MediatR request that carries a single Guid id and is answered with a CommandResult.
 */
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Library
{
    public class DeleteCategoryCommand : ICommand, IRequest<CommandResult>
    {
        public DeleteCategoryCommand(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
    }
}
