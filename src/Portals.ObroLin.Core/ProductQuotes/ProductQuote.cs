/*
 * Quote request aggregate that holds contact and project details, a State, an optional User and
 * the requested products with their quantities. A new quote starts as Submitted, can be moved to
 * UnderReview, and becomes Quoted once an amount is set; requests without a user get a random GUID
 * token instead. Updates replace the product list as a whole.
 */
using System;
using System.Collections.Generic;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Products;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.ProductQuotes
{
    public class ProductQuote : Entity, IAggregateRoot, IUserInvitation
    {
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Email { get; private set; }
        public string CompanyName { get; private set; }
        public string ProjectName { get; private set; }
        public string ZipCode { get; private set; }
        public string CityName { get; private set; }
        public string Token { get; private set; }
        public ProductQuoteStatus Status { get; private set; } = ProductQuoteStatus.Submitted;
        public decimal QuoteAmount { get; private set; }
        public virtual State State { get; private set; }
        public virtual User User { get; set; }
        public virtual ICollection<ProductSpecification> ProductSpecifications { get; private set; } = new HashSet<ProductSpecification>();

        protected ProductQuote() { }

        public ProductQuote(string firstName, string lastName, string email, string companyName, string projectName, string zipCode, State state, string cityName, User user, IEnumerable<ProductSpecification> productSpecifications)
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            CompanyName = companyName;
            ProjectName = projectName;
            ZipCode = zipCode;
            State = state;
            CityName = cityName;
            User = user;
            // Only anonymous requests get a token; a quote created with a user keeps Token null.
            if (user == null)
            {
                Token = Guid.NewGuid().ToString();
            }
            UpdateProductSpecifications(productSpecifications);
        }

        /// <summary>
        /// There is no status check here: even a Quoted quote moves back to UnderReview, and
        /// quoting it again then reports an email as required.
        /// </summary>
        public void PutQuoteOnHold()
        {
            Status = ProductQuoteStatus.UnderReview;
        }

        public void Quote(out bool emailRequired, decimal quoteAmount)
        {
            // Example: from Submitted, Quote(out e, 100) gives e = true; a later Quote(out e, 120)
            // gives e = false but still sets the amount to 120.
            emailRequired = Status != ProductQuoteStatus.Quoted;
            Status = ProductQuoteStatus.Quoted;
            QuoteAmount = quoteAmount;
        }

        public void UpdateProductSpecifications(IEnumerable<ProductSpecification> productSpecifications)
        {
            // Clears before adding, so an empty sequence leaves no specifications; a null sequence
            // throws NullReferenceException in the foreach, also when passed through the
            // constructor.
            ProductSpecifications.Clear();
            foreach (var specification in productSpecifications)
            {
                ProductSpecifications.Add(specification);
            }
        }
    }

    public class ProductSpecification : JoinWithId
    {
        public int Quantity { get; private set; }
        public Guid ProductId { get; private set; }
        public virtual Product Product { get; private set; }

        protected ProductSpecification() { }

        public ProductSpecification(int quantity, Guid productId)
        {
            Quantity = quantity;
            ProductId = productId;
        }
    }
}
