/*
 * Wraps one proposal Guid in an immutable request whose IQuery type argument names
 * EngineeringProposalDto as the result.
 */
using System;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Queries.EngineeringProposals
{
    public class GetEngineeringProposalByIdQuery : IQuery<EngineeringProposalDto>
    {
        public GetEngineeringProposalByIdQuery(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Get-only, so the id stays fixed after construction.
        /// </summary>
        public Guid Id { get; }
    }
}
