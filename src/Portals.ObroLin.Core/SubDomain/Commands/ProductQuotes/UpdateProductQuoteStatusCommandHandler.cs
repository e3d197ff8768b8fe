/*
 * Applies a requested status change to a product quote and queues a notification email when
 * quoting calls for one. Handle loads the quote, maps the status to a domain call, saves, and only
 * then builds the message. SendNotificationEmail chooses the recipient, link and template by
 * whether the quote has a User, and GetTemplateValues fills the placeholders. Delivery is left to
 * the job manager.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;

namespace Portals.ObroLin.Core.SubDomain.Commands.ProductQuotes
{
    internal class UpdateProductQuoteStatusCommandHandler : ICommandHandler<UpdateProductQuoteStatusCommand>
    {
        private readonly IRepository<ProductQuote> _repository;
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IJobManager _jobManager;
        private readonly IEmailTemplateRepository _emailTemplateRepository;

        public UpdateProductQuoteStatusCommandHandler(ICurrentUserIdentity currentUserIdentity,
            IJobManager jobManager,
            IEmailTemplateRepository emailTemplateRepository,
            IRepository<ProductQuote> repository,
            IUnitOfWork unitOfWork)
        {
            _currentUserIdentity = currentUserIdentity;
            _repository = repository;
            _jobManager = jobManager;
            _emailTemplateRepository = emailTemplateRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(UpdateProductQuoteStatusCommand command, CancellationToken cancellationToken)
        {
            ProductQuote productQuote = await _repository.GetByIdAsync(command.Id);
            var emailRequired = false;

            // Only UnderReview and Quoted lead to a domain call. Any other status falls through
            // without changing the quote, yet the save still runs and success is still returned.
            switch (command.Status)
            {
                case ProductQuoteStatus.UnderReview:
                    productQuote.PutQuoteOnHold();
                    break;
                case ProductQuoteStatus.Quoted:
                    // The quote decides through the out flag whether the customer must be told.
                    // emailRequired stays false in every other branch.
                    productQuote.Quote(out emailRequired, command.QuoteAmount);
                    break;
            }

            // Saving first means a message is queued only after the change is committed. If the
            // save throws, no email is queued.
            await _unitOfWork.SaveChangesAsync();

            if (emailRequired)
                await SendNotificationEmail(productQuote);

            return CommandResult.Success();
        }

        private async Task SendNotificationEmail(ProductQuote productQuote)
        {
            string actionUrl;
            string firstName;
            string lastName;
            string email;
            string templateName;

            // A quote without a User gets a complete-registration link carrying its Token, and the
            // contact details come from the quote itself. Otherwise the user's details and the
            // product-quotes page are used.
            if (productQuote.User == null)
            {
                actionUrl = _currentUserIdentity.GetAbsoluteUrl($"auth/complete-registration/{productQuote.Token}");
                firstName = productQuote.FirstName;
                lastName = productQuote.LastName;
                email = productQuote.Email;
                templateName = "product_quote_accepted_NU";
            }
            else
            {
                actionUrl = _currentUserIdentity.GetAbsoluteUrl("product-quotes");
                firstName = productQuote.User.FirstName;
                lastName = productQuote.User.LastName;
                email = productQuote.User.Email;
                templateName = "product_quote_accepted_EU";
            }

            var values = GetTemplateValues(actionUrl, firstName, productQuote.CreationDate);
            var template = await _emailTemplateRepository.GetByNameAsync(templateName);
            var address = new SharedKernel.Communication.Email.EmailAddress(email, lastName);


            var message = new SharedKernel.Communication.Email.EmailMessage("Product Quote Request Accepted", template,
                values, address);
            // The message goes to the job manager rather than being sent here, so Handle does not
            // wait for delivery.
            _jobManager.Enqueue(message);
        }

        /// <summary>
        /// ToShortDateString formats the creation date with the current culture's short pattern, so
        /// date_string can differ between servers.
        /// </summary>
        private Dictionary<string, string> GetTemplateValues(string link, string firstName, DateTime date)
        {
            return new Dictionary<string, string>
            {
                {"link", link},
                {"date_string", date.ToShortDateString()},
                {"first_name", firstName}
            };
        }
    }
}
