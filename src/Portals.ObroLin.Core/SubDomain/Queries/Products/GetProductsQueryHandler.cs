/*
 * Answers GetProductsQuery by loading all products through the repository, optionally keeping only
 * those tied to the requested category, and projecting each survivor to ProductDto.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Products;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Queries.Products
{
    internal class GetProductsQueryHandler : IQueryHandler<GetProductsQuery, System.Collections.Generic.IEnumerable<ProductDto>>
    {
        private readonly IRepository<Product> _repository;

        public GetProductsQueryHandler(IRepository<Product> repository)
        {
            _repository = repository;
        }

        public async Task<System.Collections.Generic.IEnumerable<ProductDto>> Handle(GetProductsQuery query, CancellationToken cancellationToken)
        {
            var products = await _repository.GetAllAsync();
            if (query.CategoryId != null)
            {
                // A product is kept when any of its category links points at the requested id
                // directly, or at a category whose HasParent check accepts that id.
                products = products.Where(
                    p => p.ProductCategories.Any(
                        pc => pc.ProductCategory.Id == query.CategoryId || pc.ProductCategory.HasParent((Guid)query.CategoryId))
                    );

            }

            // Select is deferred, so FromDomain runs for each product only when the caller
            // enumerates the result.
            return products.Select(ProductDto.FromDomain);
        }
    }
}
