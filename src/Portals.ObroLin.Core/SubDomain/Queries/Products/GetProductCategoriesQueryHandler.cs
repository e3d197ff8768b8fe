/*
 * Returns one level of the product category tree: the direct children of a given parent, or the
 * root categories when no parent id is given. Each match is mapped to CategoryDto, whose Children
 * carry the rest of that subtree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.SubDomain.Queries.Library;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.Core.Products;
using Portals.ObroLin.SharedKernel.Domain;

namespace Portals.ObroLin.Core.SubDomain.Queries.Products
{
    internal class GetProductCategoriesQueryHandler : IQueryHandler<GetProductCategoriesQuery, IEnumerable<CategoryDto>>
    {
        private readonly IRepository<ProductCategory> _repository;

        public GetProductCategoriesQueryHandler(IRepository<ProductCategory> repository)
        {
            _repository = repository;
        }

        public async Task<IEnumerable<CategoryDto>> Handle(GetProductCategoriesQuery query,
            CancellationToken cancellationToken)
        {
            // The branch depends on the query. With ParentCategoryId set, only categories whose
            // parent has that id match. With it null, only categories without a parent match.
            var categories = await _repository.GetAllAsync(c => query.ParentCategoryId.HasValue
                                                                ? c.Parent != null && c.Parent.Id == query.ParentCategoryId
                                                                : c.Parent == null);
            return categories.Select(c => CategoryDto.FromDomain(c));
        }
    }
}
