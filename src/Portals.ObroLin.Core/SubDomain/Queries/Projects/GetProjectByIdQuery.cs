/*
 * Immutable query holding one project Guid, typed as IQuery with ProjectDto as its result.
 */
using Portals.ObroLin.SharedKernel.CQRS;
using System;

namespace Portals.ObroLin.Core.SubDomain.Queries.Projects
{
    public class GetProjectByIdQuery : IQuery<ProjectDto>
    {
        public GetProjectByIdQuery(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
    }
}
