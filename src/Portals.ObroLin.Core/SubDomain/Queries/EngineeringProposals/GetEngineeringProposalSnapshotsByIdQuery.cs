/*
 * Wraps one proposal Guid in an immutable request whose result is a sequence of
 * EngineeringProposalSnapshot.
 */
using System;
using System.Collections.Generic;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Queries.EngineeringProposals
{
    /// <summary>
    /// Because the result is an IEnumerable, a single id can yield many snapshots or an empty
    /// sequence.
    /// </summary>
    public class GetEngineeringProposalSnapshotsByIdQuery : IQuery<IEnumerable<EngineeringProposalSnapshot>>
    {
        public GetEngineeringProposalSnapshotsByIdQuery(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
    }
}
