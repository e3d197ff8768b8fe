/*
 * Query object asking for a sequence of CategoryDto results, carrying only a nullable
 * ParentCategoryId.
 */
using System;
using Portals.ObroLin.Core.SubDomain.Queries.Library;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Queries.Products
{
    public class GetProductCategoriesQuery : IQuery<System.Collections.Generic.IEnumerable<CategoryDto>>
    {
        public Guid? ParentCategoryId { get; set; }
    }
}
