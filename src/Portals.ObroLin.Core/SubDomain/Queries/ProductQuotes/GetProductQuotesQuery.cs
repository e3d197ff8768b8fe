/*
 * Lists product quotes as transfer objects, limited by the caller's roles. The handler loads the
 * current user from the identity's id. Users with an "admin" or "product-lead-manager" role get
 * every quote, and anyone else gets only the quotes linked to them. Each quote is then mapped
 * through ProductQuoteDto.FromDomain, which also maps the quote's user and its product
 * specifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.Core.SubDomain.Queries.Products;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using MediatR;

namespace Portals.ObroLin.Core.SubDomain.Queries.ProductQuotes
{
    public class GetProductQuotesQuery : IQuery<IEnumerable<ProductQuoteDto>>
    {
    }

    public class ProductQuoteDto
    {
        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
        
        public string Email { get; set; }
        
        public string CompanyName { get; set; }
        
        public string ProjectName { get; set; }
        
        public string ZipCode { get; set; }
        
        public State State { get; set; }
        
        public DateTime CreationDate { get; set; }
        
        public string CityName { get; set; }
        
        public ProductQuoteStatus Status { get; set; }
        
        public decimal QuoteAmount { get; set; }

        public UserForAccessRequest User { get; set; }

        public IEnumerable<ProductSpecificationDto> ProductSpecifications { get; set; }

        /// <summary>
        /// Copies the quote field by field. ProductSpecifications is a deferred Select, so each
        /// specification's product is mapped whenever the result is enumerated, not here.
        /// </summary>
        public static ProductQuoteDto FromDomain(ProductQuote productQuote)
        {
            return new ProductQuoteDto()
            {
                Id = productQuote.Id,
                CityName = productQuote.CityName,
                CompanyName = productQuote.CompanyName,
                Email = productQuote.Email,
                FirstName = productQuote.FirstName,
                LastName = productQuote.LastName,
                ProductSpecifications = productQuote.ProductSpecifications
                    .Select(ProductSpecificationDto.FromDomain),
                ProjectName = productQuote.ProjectName,
                State = productQuote.State,
                Status = productQuote.Status,
                User = UserForAccessRequest.FromDomain(productQuote.User),
                ZipCode = productQuote.ZipCode,
                CreationDate = productQuote.CreationDate,
                QuoteAmount = productQuote.QuoteAmount
            };
        }
    }

    /// <summary>
    /// Pairs a mapped product with the quantity requested for it in a quote.
    /// </summary>
    public class ProductSpecificationDto
    {
        public ProductDto Product { get; set; }
        
        public int Quantity { get; set; }

        public static ProductSpecificationDto FromDomain(ProductSpecification productSpecification)
        {
            return new ProductSpecificationDto()
            {
                Product = ProductDto.FromDomain(productSpecification.Product), 
                Quantity = productSpecification.Quantity
            };
        }
    }

    internal class GetProductQuotesQueryHandler : IQueryHandler<GetProductQuotesQuery, IEnumerable<ProductQuoteDto>>
    {
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IRepository<ProductQuote> _repository;
        private readonly IRepository<User> _usersRepository;

        public GetProductQuotesQueryHandler(ICurrentUserIdentity currentUserIdentity, IRepository<ProductQuote> repository, IRepository<User> usersRepository)
        {
            _currentUserIdentity = currentUserIdentity;
            _repository = repository;
            _usersRepository = usersRepository;
        }
        public async Task<IEnumerable<ProductQuoteDto>> Handle(GetProductQuotesQuery request, CancellationToken cancellationToken)
        {
            // Guid.Parse throws FormatException if the identity's id is not in GUID form. The user
            // entity is loaded so its roles can be checked and so it can be compared against each
            // quote's User.
            var currentUser = await _usersRepository.GetByIdAsync(Guid.Parse(_currentUserIdentity.User.Id));
            
            IEnumerable<ProductQuote> productQuotes;
            // Role names are matched by exact, case-sensitive string equality, so a role named
            // "Admin" would not count as a manager role.
            var managerRoles = new[] {"admin", "product-lead-manager"};
            if (currentUser.UserRoles.Any(ur => managerRoles.Contains(ur.Role.Name)))
            {
                productQuotes = await _repository.GetAllAsync();
            }
            else
            {
                // The null check leaves out quotes that have no user. Matching relies on the User
                // entity's Equals rather than on an explicit id comparison.
                productQuotes = await _repository.GetAllAsync(quote => quote.User != null && quote.User.Equals(currentUser));
            }

            // The mapping is deferred and runs when the caller enumerates the result.
            return productQuotes
                .Select(ProductQuoteDto.FromDomain);
        }
    }
}
