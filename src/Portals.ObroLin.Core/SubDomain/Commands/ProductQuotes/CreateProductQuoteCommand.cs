/*
 * Records a product quote request and tells staff about it by email. The handler loads the state
 * by id and picks whose contact details the quote keeps. Staff with the admin or
 * product-lead-manager role, and callers who are not signed in, supply email and company in the
 * command, and the linked user is found by that email. Any other signed-in caller is linked to
 * their own user record, with email and company left null. The quote is saved through the unit of
 * work before any email is queued, so a failed save queues nothing. Every admin and product-lead
 * manager then gets one queued message.
 */
using MediatR;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.Core.Products;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Microsoft.AspNetCore.Identity;

namespace Portals.ObroLin.Core.SubDomain.Commands.ProductQuotes
{
    public class CreateProductQuoteCommand : ICommand
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string ProjectName { get; set; }
        public string ZipCode { get; set; }
        public int StateId { get; set; }
        public string CityName { get; set; }

        public IEnumerable<CreateProductSpecification> ProductSpecifications { get; set; }
    }

    public class CreateProductSpecification
    {
        public Guid ProductId { get; set; }
        public int Quantity { get; set; }
    }

    internal class CreateProductQuoteCommandHandler : ICommandHandler<CreateProductQuoteCommand>
    {
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IRepository<ProductQuote> _repository;
        private readonly IRepository<User> _usersRepository;
        private readonly UserManager<User> _userManager;
        private readonly IRepository<Product> _productRepositry;
        private readonly IJobManager _jobManager;
        private readonly IEmailTemplateRepository _emailTemplateRepository;
        private readonly IRepository<State, int> _stateRepository;
        private readonly IUnitOfWork _unitOfWork;

        public CreateProductQuoteCommandHandler(
            ICurrentUserIdentity currentUserIdentity,
            IJobManager jobManager,
            IEmailTemplateRepository emailTemplateRepository,
            IRepository<ProductQuote> repository,
            IRepository<User> usersRepository,
            UserManager<User> userManager,
            IRepository<Product> productRepositry,
            IRepository<State, int> stateRepository,
            IUnitOfWork unitOfWork)
        {
            _jobManager = jobManager;
            _emailTemplateRepository = emailTemplateRepository;
            _currentUserIdentity = currentUserIdentity;
            _repository = repository;
            _usersRepository = usersRepository;
            _userManager = userManager;
            _productRepositry = productRepositry;
            _stateRepository = stateRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(CreateProductQuoteCommand command, CancellationToken cancellationToken)
        {
            string email = null;
            string companyName = null;

            User user = null;
            var state = await _stateRepository.GetByIdAsync(command.StateId);
            // Staff act for a client and anonymous callers act for themselves, so both take
            // contact details from the command. A signed-in client is identified by their own
            // account instead.
            if (_currentUserIdentity.HasAnyRole("admin") || _currentUserIdentity.HasAnyRole("product-lead-manager") || !_currentUserIdentity.User.IsAuthenticated)
            {
                email = command.Email;
                companyName = command.CompanyName;

                // Identity's FindByEmailAsync returns null when no account has this email, so the
                // quote is then stored with no linked user.
                user = await _userManager.FindByEmailAsync(command.Email);
            }
            else
            {
                user = await _userManager.FindByIdAsync(_currentUserIdentity.User.Id);
            }

            // ToArray materializes the specifications once, in request order. A null
            // ProductSpecifications makes Select throw before anything is saved.
            var productSpecifications = command.ProductSpecifications.Select(s =>
            {

                return new ProductSpecification(s.Quantity, s.ProductId);
            }).ToArray();

            var productQuote = new ProductQuote(command.FirstName, command.LastName, email, companyName, command.ProjectName, command.ZipCode, state, command.CityName, user, productSpecifications);


            _repository.Add(productQuote);
            await _unitOfWork.SaveChangesAsync();


            // Recipients are read after the save, so a quote that fails to persist notifies no
            // one.
            var admins = await _userManager.GetUsersInRoleAsync("admin");
            var productLeadManagers = await _userManager.GetUsersInRoleAsync("product-lead-manager");
            // A user in both roles is mailed once. For example, admins {A, B} and leads {B, C}
            // give A, B, C.
            var employees = admins.Concat(productLeadManagers).DistinctBy(employee => employee.Id);

            // Select is lazy. Task.WhenAll enumerates it, which starts one SendEmailTo per
            // employee, each with values built for that employee's first name.
            var tasks = employees.Select(employee => SendEmailTo(GetTemplateValues(productQuote, employee), employee));

            await Task.WhenAll(tasks);

            return CommandResult.Success();
        }

        /// <summary>
        /// Loads the "product_quote" template on every call and queues the message for a background
        /// job rather than sending it here. The recipient's last name is used as the display name.
        /// </summary>
        private async Task SendEmailTo(Dictionary<string, string> values, User user) 
        {
            var emailBody = await _emailTemplateRepository.GetByNameAsync("product_quote");
            var emailAddress = new EmailAddress(user.Email, user.LastName);

            var emailMessage = new EmailMessage("New Product Quote Request",
                emailBody, values, emailAddress);

            _jobManager.Enqueue(emailMessage);
        }

        /// <summary>
        /// For company_name, a quote with a linked user takes that user's company name, which is
        /// null if the user has no company. Without a linked user it falls back to the company name
        /// from the command.
        /// </summary>
        private Dictionary<string, string> GetTemplateValues(ProductQuote productQuote, User employee)
        {
            return new Dictionary<string, string>
            {
                { "link", _currentUserIdentity.GetAbsoluteUrl("product-quotes") },
                { "client_name", productQuote.FirstName + " " + productQuote.LastName },
                { "first_name", employee.FirstName },
                { "company_name", productQuote.User == null ?  productQuote.CompanyName : productQuote.User.Company?.Name }
            };
        }
    }
}
