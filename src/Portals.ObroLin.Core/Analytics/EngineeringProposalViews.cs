/*
 * Keeps view or download tallies for one engineering proposal, linked through
 * EngineeringProposalId and its navigation.
 */
using Portals.ObroLin.Core.EngineeringProposals;
using System;

namespace Portals.ObroLin.Core.Analytics
{
    public class EngineeringProposalViews : EntityViews
    {
        public Guid EngineeringProposalId { get; set; }
        public virtual EngineeringProposal EngineeringProposal { get; set; }
    }
}
