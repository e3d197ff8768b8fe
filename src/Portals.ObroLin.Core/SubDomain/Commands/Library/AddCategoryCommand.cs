/*
 * Carries a new category's name and the id of the parent category it should sit under.
 */
using System;
using MediatR;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Commands.Library
{
    public class AddCategoryCommand : ICommand, IRequest<CommandResult>
    {
        public string Name { get; set; }
        public Guid ParentId { get; set; }
    }
}
