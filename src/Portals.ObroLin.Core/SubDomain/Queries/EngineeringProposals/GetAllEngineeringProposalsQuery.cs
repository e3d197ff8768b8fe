/*
 * A request with no parameters that asks for every engineering proposal as a sequence of
 * EngineeringProposalDto.
 */
using System.Collections.Generic;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Queries.EngineeringProposals
{
    public class GetAllEngineeringProposalsQuery : IQuery<IEnumerable<EngineeringProposalDto>>
    {
    }
}
