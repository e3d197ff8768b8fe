/*
 * Builds and queues the account emails for email confirmation and password reset. Each public
 * method fills a dictionary of template values and loads a named template from the template
 * repository. It then addresses the message to the user's email, with the last name as display
 * name, and hands it to the job manager to enqueue rather than sending inline. Links are absolute
 * URLs built by the current-user identity service from a relative route plus query values.
 */
using Portals.ObroLin.SharedKernel.Communication.Email;
using System.Collections.Generic;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.Jobs;
using Portals.ObroLin.SharedKernel.Helpers;
using Portals.ObroLin.Core.Authentication.Entities;
using System;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.SharedKernel.Authentication;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    internal class ConfirmEmailHelper : IConfirmEmailHelper
    {
        private readonly IJobManager _jobManager;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IEmailTemplateRepository _emailTemplateRepository;

        public ConfirmEmailHelper(IJobManager jobManager, IEmailTemplateRepository emailTemplateRepository, ICurrentUserIdentity currentUserIdentity)
        {
            _currentUserIdentity = currentUserIdentity;
            _jobManager = jobManager;
            _emailTemplateRepository = emailTemplateRepository;
        }

        public async Task SendConfirmationEmail(User user, string token)
        {
            var values = GetTemplateValues(user, token);
            var template = await _emailTemplateRepository.GetByNameAsync("confirm_email");
            var recipients = new[] { new EmailAddress(user.Email, user.LastName) };
            var msg = new EmailMessage("ObroLin Detial Library Access", template, values, recipients);
            _jobManager.Enqueue(msg);
        }

        public async Task SendForgotPasswordEmail(User user, string code)
        {
            // The reset link carries the user's email and the reset code as query values.
            var link = _currentUserIdentity.GetAbsoluteUrl("auth/reset-password", new System.Collections.Generic.Dictionary<string, object>
            {
                {"email", user.Email},
                {"code", code},
            });

            // The reset_password template receives the first name and the reset link.
            var values = new Dictionary<string, string>
             {
               { "user_name", user.FirstName },
               { "reset_link", link },
             };

            var template = await _emailTemplateRepository.GetByNameAsync("reset_password");
            var recipients = new[] { new EmailAddress(user.Email, user.LastName) };
            var msg = new EmailMessage("ObroLin Password Reset", template, values, recipients);
             _jobManager.Enqueue(msg);
        }

        /// <summary>
        /// Supplies the confirm_email template values: the first name and the confirmation link.
        /// </summary>
        private Dictionary<string, string> GetTemplateValues(User user, string token)
        {
            return new Dictionary<string, string>
             {
               { "user_name", user.FirstName },
               { "confirm_link", GenerateUrl(user.Id, token) },
             };
        }

        /// <summary>
        /// The link holds the user id and the token, the two values ConfirmEmailCommand carries
        /// back.
        /// </summary>
        private string GenerateUrl(System.Guid id, string token)
        {
            return _currentUserIdentity.GetAbsoluteUrl("auth/confirm-email", new System.Collections.Generic.Dictionary<string, object>
            {
                {"id", id},
                {"token", token}
            });
        }
    }
}
