/*
 * Read-only view of a quote's management details; only the submission date, quote file and fee are
 * non-nullable, while both start dates and the manager id may be null.
 */
using Portals.ObroLin.Core.DetailLibrary.Entities;

using System;

namespace Portals.ObroLin.Core.EngineeringProposals
{
    public interface IHaveManagementRelatedInfo
    {
        DateTime DateQuoteSubmitted { get; }
        DateTime? DesignStartDate { get; }
        DateTime? FabricationStartDate { get; }
        TelroriaFile QuoteFile { get; }
        decimal EngineeringFee { get; }
        Guid? EngineeringManagerId { get; }
    }
}
