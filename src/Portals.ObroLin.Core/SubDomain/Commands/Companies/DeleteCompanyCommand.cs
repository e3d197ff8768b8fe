/*
 * Packs a single Guid into a read-only command object that MediatR dispatch answers with a
 * CommandResult.
 */
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Commands.Companies
{
    public class DeleteCompanyCommand : ICommand, IRequest<CommandResult>
    {
        /// <summary>
        /// No check is made here, so Guid.Empty is accepted as is.
        /// </summary>
        public DeleteCompanyCommand(Guid id)
        {
            this.Id = id;
        }

        public Guid Id { get; }
    }
}
