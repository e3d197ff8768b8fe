/*
 * Carries the number, name, file, thumbnail and category ids for a new detail item. Only ids that
 * match stored categories end up linked.
 */
using System;
using System.Collections.Generic;
using MediatR;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Commands.Library
{
    public class AddDetailItemCommand : ICommand, IRequest<CommandResult>
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public TelroriaFile File { get; set; }
        public TelroriaFile Thumbnail { get; set; }
        public IEnumerable<Guid> CategoryIds { get; set; }
    }
}
