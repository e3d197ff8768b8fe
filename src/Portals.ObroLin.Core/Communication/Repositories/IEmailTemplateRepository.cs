/*
 * Declares the template-name keys and the lookup contract. EmailTemplateRepository keys its table
 * by these constants.
 */
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.Communication.Repositories
{
    /// <summary>
    /// The _NU suffix marks the variant for someone without an account, whose body links to
    /// registration. The _EU suffix marks the variant for an existing user, whose body links
    /// straight to the item.
    /// </summary>
    public static class TemplateNames
    {
        public const string ConfirmEmail = "confirm_email";
        public const string AcceptRequest = "accept_request";
        public const string NewRequest = "new_request";
        public const string AssignedRequest = "assigned_request";
        public const string ProductQuote = "product_quote";
        public const string ProductQuoteAcceptedForNewUser = "product_quote_accepted_NU";
        public const string ProductQuoteAcceptedForExistingUser = "product_quote_accepted_EU";
        public const string EngineeringProposal = "engineering_proposal";
        public const string NewEngineeringProposalForNewUser = "new_ep_NU";
        public const string NewEngineeringProposalForExistingUser = "new_ep_EU";
        public const string EngineeringProposalQuote = "proposal_quote";
        public const string EngineeringProposalAcceptedForNewUser = "proposal_accepted_NU";
        public const string EngineeringProposalAcceptedForExistingUser = "proposal_accepted_EU";
        public const string NewProjectForNewUser = "new_project_NU";
        public const string NewProjectForExistingUser = "new_project_EU";
        public const string NewProjectCalculationForNewUser = "new_project_calc_NU";
        public const string NewProjectCalculationForExistingUser = "new_project_calc_EU";
        public const string ResetPassword = "reset_password";
    }
    public interface IEmailTemplateRepository
    {
        /// <summary>
        /// Returns the template text for a name. EmailTemplateRepository returns null when no entry
        /// exists.
        /// </summary>
        Task<string> GetByNameAsync(string name);
    }
}
