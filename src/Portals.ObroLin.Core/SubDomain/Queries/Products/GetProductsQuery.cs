/*
 * Query object for ProductDto results; GetProductsQueryHandler returns every product when
 * CategoryId is null and only matching products otherwise.
 */
using System;
using Portals.ObroLin.Core.SubDomain.Queries.Library;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Queries.Products
{
    public class GetProductsQuery : IQuery<System.Collections.Generic.IEnumerable<ProductDto>>
    {
        public Guid? CategoryId { get; set; }
    }
}
