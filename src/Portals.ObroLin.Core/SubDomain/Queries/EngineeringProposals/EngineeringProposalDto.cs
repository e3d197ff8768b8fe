/*
 * Flattens an engineering proposal entity into a transfer object that query handlers return.
 * Contact details come from the linked user when there is one and from the proposal's own fields
 * otherwise. Related collections are copied into lists, so the result holds no deferred queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.Core.SubDomain.Queries.Authentication;

namespace Portals.ObroLin.Core.SubDomain.Queries.EngineeringProposals
{
    public class EngineeringProposalDto
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string ProjectName { get; set; }
        public string Notes { get; set; }
        public string Phone { get; set; }
        public string StateCode { get; set; }
        public EngineeringProposalStatus Status { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime DateQuoteSubmitted { get; set; }
        public DateTime? DesignStartDate { get; set; }
        public DateTime? FabricationStartDate { get; set; }
        public TelroriaFile QuoteFile { get; set; }
        public decimal EngineeringFee { get; set; }
        public decimal FeePerSqFt { get; set; }
        public decimal TotalPanelArea { get; set; }
        public Guid? EngineeringManagerId { get; set; }
        public MiniUserDto User { get; set; }
        public IEnumerable<PanelSpecification> PanelSpecifications { get; set; }
        public IEnumerable<TelroriaFile> Drawings { get; set; }

        /// <summary>
        /// Each contact field falls back on its own: if the user's PhoneNumber is null, the
        /// proposal's Phone is used, while the user's FirstName still wins. CompanyName takes the
        /// user's company name and falls back to the proposal's CompanyName when the user, the
        /// company or the name is missing. StateCode is null when no state is set.
        /// </summary>
        public static EngineeringProposalDto FromDomain(EngineeringProposal proposal)
        {
            // PanelSpecifications and Drawings are copied with ToList at mapping time, so later
            // additions to or removals from the entity's collections don't show in this object.
            return new EngineeringProposalDto
            {
                Id = proposal.Id,
                FirstName = proposal.User?.FirstName ?? proposal.FirstName,
                LastName = proposal.User?.LastName ?? proposal.LastName,
                Email = proposal.User?.Email ?? proposal.Email,
                CompanyName = proposal.User?.Company?.Name ?? proposal.CompanyName,
                ProjectName = proposal.ProjectName,
                Notes = proposal.Notes,
                Phone = proposal.User?.PhoneNumber ?? proposal.Phone,
                StateCode = proposal.State?.Code,
                Status = proposal.Status,
                CreationDate = proposal.CreationDate,
                DateQuoteSubmitted = proposal.DateQuoteSubmitted,
                DesignStartDate = proposal.DesignStartDate,
                FabricationStartDate = proposal.FabricationStartDate,
                QuoteFile = proposal.QuoteFile,
                EngineeringFee = proposal.EngineeringFee,
                FeePerSqFt = proposal.FeePerSqFt,
                TotalPanelArea = proposal.TotalPanelArea,
                EngineeringManagerId = proposal.EngineeringManagerId,
                User = MiniUserDto.FromDomain(proposal.User),
                PanelSpecifications = proposal.PanelSpecifications.ToList(),
                Drawings = proposal.Drawings.ToList()
            };
        }
    }
}
