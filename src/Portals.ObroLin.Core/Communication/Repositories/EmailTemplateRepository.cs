/*
 * Serves HTML email bodies from a fixed in-memory table keyed by the TemplateNames constants.
 * GetByNameAsync looks a name up and returns the raw template as an already completed task.
 * Double-brace tokens such as {{first_name}} or {{link}} are left in place for the caller to fill.
 * Nothing is read from disk or a database, so changing the wording means editing the strings here.
 * The class is internal, so code outside its assembly reaches it only through
 * IEmailTemplateRepository.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.Communication.Repositories
{
    /// <summary>
    /// The only state is the read-only table below. Instances share no data and need no setup
    /// before lookups.
    /// </summary>
    internal class EmailTemplateRepository : IEmailTemplateRepository
    {
        /// <summary>
        /// Each of the 18 constants in TemplateNames has exactly one entry here. The collection
        /// initializer calls Add for each pair, so listing a key twice makes constructing the
        /// repository throw ArgumentException. Token names differ between templates. The reset
        /// template uses {{user_name}} and {{reset_link}}, the new-user project-calculation
        /// template uses {{role}}, {{project_name}} and {{link}} with no {{first_name}}, and the
        /// proposal quote mixes {{fee_string}} with {{FeePerSqFt}}. Code that fills a template must
        /// therefore supply that template's own token names.
        /// </summary>
        private readonly Dictionary<string, string> _templates = new Dictionary<string, string>()
        {
            {TemplateNames.ResetPassword, @"
<p>Dear {{user_name}},</p>
<p>
We've received a request to reset your password. Please follow this link to reset your password: <strong><a href='{{reset_link}}'>Reset Password</a></strong>
</p>
<p>Sincerely,</p>
<p>ObroLin</p>
"},
            {TemplateNames.ConfirmEmail, @"
<p>Dear {{user_name}},</p>
<p>Please click this <a href='{{confirm_link}}'>link</a> 
to confirm your email address.</p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},
            {TemplateNames.AcceptRequest, @"
<p>Dear {{first_name}}, </p>
<p>Your request to access the ObroLin Detail Library has been approved!</p>
<p>Please complete your registration to the ObroLin Customer Portal here to gain access:</p> 
<p><a href='{{link}}'>Complete registration</a></p>
<p>Sincerely, </p>
<p>ObroLin Support</p>
"},
            {TemplateNames.NewRequest, @"
<p>A new request to access the ObroLin Detail Library has been submitted by {{client_name}} for company {{company_name}}</p>
<p>You can review sumitted requests here:</p> 
<p><a href='{{link}}'>Access Requests</a></p>
<p>ObroLin</p>
"},
            {TemplateNames.AssignedRequest, @"
<p>Hi {{first_name}}, </p>
<p>A new request to access the ObroLin Detail Library has been assigned to your company.</p>
<p>Request is submitted by {{client_name}} for company {{company_name}}</p>
<p>You can review submitted requests here:</p> 
<p><a href='{{link}}'>Access Requests</a></p>
<p>ObroLin</p>
"},
            {TemplateNames.ProductQuote, @"
<p>Hi {{first_name}}, </p>
<p>A new product quote request has been submitted to ObroLin portal.</p>
<p>Request is submitted by {{client_name}} for company {{company_name}}</p>
<p>You can review sumitted product quote requests here:</p> 
<p><a href='{{link}}'>Product Quotes</a></p>
<p>ObroLin</p>
"},
            {TemplateNames.EngineeringProposal, @"
<p>Hi {{first_name}}, </p>
<p>A new engineering proposal request has been submitted to ObroLin portal.</p>
<p>Request is submitted by {{client_name}} for company {{company_name}}</p>
<p>You can review sumitted engineering proposal requests here:</p> 
<p><a href='{{link}}'>Engineering Proposals</a></p>
<p>ObroLin</p>
"},
            {TemplateNames.NewProjectForNewUser, @"
<p>Hi {{first_name}}, </p>
<p>A new project has been created and linked to your email at ObroLin portal.</p>
<p>To create a PeerEnging portal account and review your project, please click here:</p> 
<p><a href='{{link}}'>Register and Access your Project</a></p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},
            {TemplateNames.NewProjectForExistingUser, @"
<p>Hi {{first_name}}, </p>
<p>A new project has been created and linked to your account at ObroLin portal.</p>
<p>To preview your project, please click here:</p> 
<p><a href='{{link}}'>View Project</a></p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},
            {TemplateNames.NewProjectCalculationForNewUser, @"
<p>As a {{role}} you will be able to submit your project specific data to aid in the calculation of the cost impact of utilizing prefabrication on the {{project_name}} project.  User specific data is kept private and confidential from other users and other roles on the project.  By submitting your data, you are authorizing ObroLin Portal to utilize the information to calculate project costs and report the results to authorized users.  The results from ObroLin Portal’s calculations may be stored and utilized to promote the benefits of off-site construction.  We really appreciate your input and look forward to serving you on your future projects! </p>
<p>To create a ObroLin Portal account and review the project calculation, please click here:</p>
<p><a href='{{link}}'>Register and Access your Project Calculation</a></p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},
            {TemplateNames.NewProjectCalculationForExistingUser, @"
<p>Hello {{first_name}}, </p>
<p>You've been selected as the {{role}} for a project created at ObroLin Portal.</p>
<p>As a {{role}} you will be able to submit your project specific data to aid in the calculation of the cost impact of utilizing prefabrication on the {{project_name}} project.  User specific data is kept private and confidential from other users and other roles on the project.  By submitting your data, you are authorizing ObroLin Portal to utilize the information to calculate project costs and report the results to authorized users.  The results from ObroLin Portal’s calculations may be stored and utilized to promote the benefits of off-site construction.  We really appreciate your input and look forward to serving you on your future projects!</p>
<p>To preview your project calculation, please click here:</p>
<p><a href='{{link}}'>View Project Calculation</a></p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},
            {TemplateNames.ProductQuoteAcceptedForNewUser, @"
<p>Hi {{first_name}}, </p>
<p>Your product quote request submitted by date {{date_string}} has been accepted.</p>
<p>Please complete your registration to the ObroLin Customer Portal here to gain access:</p> 
<p><a href='{{link}}'>Complete registration</a></p>
<p>Sincerely, </p>
<p>ObroLin Support</p>
"},
            {TemplateNames.ProductQuoteAcceptedForExistingUser, @"
<p>Hi {{first_name}}, </p>
<p>Your product quote request submitted by date {{date_string}} has been accepted.</p>
<p>You can review your product quote requests here:</p> 
<p><a href='{{link}}'>Product Quotes</a></p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},

            {TemplateNames.NewEngineeringProposalForExistingUser, @"
<p>Hi {{first_name}}, </p>
<p>A new engineering proposal has been created and linked to your account at ObroLin portal.</p>
<p>To preview your engineering proposals, please click here:</p> 
<p><a href='{{link}}'>View Engineering Proposals</a></p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},

            {TemplateNames.NewEngineeringProposalForNewUser, @"
<p>Hi {{first_name}}, </p>
<p>A new engineering proposal has been created and linked to your email at ObroLin portal.</p>
<p>To create a PeerEnging portal account and review your engineering proposal, please click here:</p> 
<p><a href='{{link}}'>Register and Access your Engineering Proposals</a></p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},

            {TemplateNames.EngineeringProposalQuote, @"
<p>Hi {{first_name}}, </p>
<p>Your engineering proposal for project {{project_name}} submitted by date {{date_string}} has been quoted.</p>
<p>Kindly find the quote document in attachments</p> 
<p>Engineering fees: <strong>{{fee_string}}</strong>, with Fee/SqFt: <strong>{{FeePerSqFt}}</strong></p>
<p>Sincerely, </p>
<p>ObroLin Support</p>
"},

            {TemplateNames.EngineeringProposalAcceptedForNewUser, @"
<p>Hi {{first_name}}, </p>
<p>Your engineering proposal request submitted by date {{date_string}} has been accepted.</p>
<p>Please complete your registration to the ObroLin Customer Portal here to gain access:</p> 
<p><a href='{{link}}'>Complete registration</a></p>
<p>Sincerely, </p>
<p>ObroLin Support</p>
"},

            {TemplateNames.EngineeringProposalAcceptedForExistingUser, @"
<p>Hi {{first_name}}, </p>
<p>Your engineering proposal request submitted by date {{date_string}} has been accepted.</p>
<p>You can review your engineering proposal requests here:</p> 
<p><a href='{{link}}'>Engineering Proposals</a></p>
<p>Sincerely,</p>
<p>ObroLin Support</p>
"},

        };

        /// <summary>
        /// The lookup uses a plain Dictionary with the default string comparer, so keys are
        /// case-sensitive: "confirm_email" finds its template while "Confirm_Email" does not. No
        /// I/O happens, and Task.FromResult wraps the value only to fit the async interface.
        /// </summary>
        public Task<string> GetByNameAsync(string name)
        {
            // TryGetValue leaves template null when the name is missing, and its bool result is
            // ignored. An unknown name therefore yields a completed task whose result is null
            // rather than an exception, so callers must check for null. A null name makes
            // TryGetValue throw ArgumentNullException.
            _templates.TryGetValue(name, out var template);
            return Task.FromResult(template);
        }
    }
}
