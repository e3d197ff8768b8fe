/*
 * Maps library categories and product categories into one tree-shaped transfer object, converting
 * each node's children recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Core.Products;

namespace Portals.ObroLin.Core.SubDomain.Queries.Library
{
    public class CategoryDto
    {
        public Guid Id { get; set; }
        
        public string Name { get; set; }
        
        public IEnumerable<CategoryDto> Children { get; set; }

        /// <summary>
        /// Children is a deferred Select, so the subtree is mapped only when it is enumerated, and
        /// each enumeration maps it again.
        /// </summary>
        public static CategoryDto FromDomain(Category category)
        {
            return new CategoryDto()
            {
                Id = category.Id, Name = category.Name, Children = category.Children.Select(FromDomain),
            };
        }
        
        public static CategoryDto FromDomain(ProductCategory category)
        {
            return new CategoryDto()
            {
                Id = category.Id, Name = category.Name, Children = category.Children.Select(FromDomain),
            };
        }
    }
}
