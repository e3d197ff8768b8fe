/*
 * Flattens a Product into a transfer object holding its id, name, part number and optional size,
 * and maps each linked category through CategoryDto.FromDomain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Portals.ObroLin.Core.SubDomain.Queries.Library;

namespace Portals.ObroLin.Core.SubDomain.Queries.Products
{
    public class ProductDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string PartNumber { get; set; }
        public decimal? Width { get; set; }
        public decimal? Height { get; set; }
        public IEnumerable<CategoryDto> Categories { get; set; }

        public static ProductDto FromDomain(Core.Products.Product product)
        {
            // Categories is a deferred Select over the product's links, so its CategoryDto objects
            // are built each time it is enumerated, not here.
            return new ProductDto
            {
                Id = product.Id,
                Height = product.Height,
                Categories = product.ProductCategories.Select(pc => CategoryDto.FromDomain(pc.ProductCategory)),
                Name = product.Name,
                PartNumber = product.PartNumber,
                Width = product.Width
            };
        }
    }
}
