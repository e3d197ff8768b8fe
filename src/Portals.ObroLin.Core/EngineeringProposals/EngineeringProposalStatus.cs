/*
 * Proposal states numbered 1 to 8 starting from Pending. No member has the value zero.
 */
namespace Portals.ObroLin.Core.EngineeringProposals
{
    public enum EngineeringProposalStatus
    {
        Pending = 1, Active, Quoted, 
        RemoveActive, OnHold, Phase1, Won, Lost
    }
}
