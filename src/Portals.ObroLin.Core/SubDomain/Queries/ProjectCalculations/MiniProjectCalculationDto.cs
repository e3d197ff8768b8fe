/*
 * Builds a summary of a project calculation: its name, its status, its stored result and the
 * people involved, with the creator and any invited owner, GC and factory parties turned into
 * MiniUserDto.
 */
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.SubDomain.Queries.Authentication;

namespace Portals.ObroLin.Core.SubDomain.Queries.ProjectCalculations
{
    public class MiniProjectCalculationDto
    {
        public string ProjectName { get; set; }
        /// <summary>
        /// Draft is only the default for a new object; FromDomain overwrites it with the
        /// calculation's status.
        /// </summary>
        public ProjectCalculationStatus Status { get; set; } = ProjectCalculationStatus.Draft;
        public MiniUserDto Creator { get; set; }
        public MiniUserDto OwnerInfo { get; set; }
        public MiniUserDto GCInfo { get; set; }
        public MiniUserDto FactoryInfo { get; set; }
        public CalculationResult CalculationResult { get; set; }

        /// <summary>
        /// Only the three invitations are null-checked, and each absent one maps to null. Creator
        /// is mapped with no null check, and CalculationResult is assigned as stored rather than
        /// recomputed.
        /// </summary>
        public static MiniProjectCalculationDto FromDomain(ProjectCalculation pc)
        {
            return new MiniProjectCalculationDto
            {
                CalculationResult = pc.CalculationResult,
                Creator = MiniUserDto.FromDomain(pc.Creator),
                FactoryInfo = pc.FactoryInfo == null ? null : MiniUserDto.FromUserInvitation(pc.FactoryInfo),
                GCInfo = pc.GCInfo == null ? null : MiniUserDto.FromUserInvitation(pc.GCInfo),
                OwnerInfo = pc.OwnerInfo == null ? null : MiniUserDto.FromUserInvitation(pc.OwnerInfo),
                ProjectName = pc.ProjectName,
                Status = pc.Status
            };
        }
    }
}
