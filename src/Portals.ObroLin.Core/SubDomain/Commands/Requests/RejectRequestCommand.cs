using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Requests
{
    public class RejectRequestCommand : ICommand, IRequest<CommandResult>
    {
        public Guid Id { get; }

        public RejectRequestCommand(Guid id)
        {
            Id = id;
        }
    }
}
