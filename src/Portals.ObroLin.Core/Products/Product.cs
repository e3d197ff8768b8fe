/*
 * Product catalog model: a product with a name, a part number and optional width and height is
 * linked to categories through ProductProductCategory join rows, and categories form a tree
 * through their Parent reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core.Products
{
    public class Product : Entity, IAggregateRoot
    {
        public string Name { get; private set; }
        public string PartNumber { get; private set; }
        public decimal? Width { get; private set; }
        public decimal? Height { get; private set; }
        public virtual ICollection<ProductProductCategory> ProductCategories { get; private set; } = new HashSet<ProductProductCategory>();

        protected Product() { }

        public Product(string name, string partNumber, decimal? width, decimal? height, IEnumerable<ProductCategory> categories)
        {
            Name = name;
            PartNumber = partNumber;
            Width = width;
            Height = height;
            // Replaces the default empty set with a list of join rows that point back to this
            // product; a category passed twice yields two rows.
            ProductCategories = categories.Select(c => new ProductProductCategory(this, c)).ToList();
        }
    }

    public class ProductCategory : Entity, IAggregateRoot
    {
        /// <summary>
        /// Children is a read-only view of this private list; the constructor sets Parent but does
        /// not add the new category to its parent's list.
        /// </summary>
        private readonly List<ProductCategory> _children = new List<ProductCategory>();

        public string Name { get; private set; }
        public virtual ProductCategory Parent { get; private set; }
        public virtual IReadOnlyCollection<ProductCategory> Children => _children.AsReadOnly();

        protected ProductCategory() { }

        public ProductCategory(string name, ProductCategory parent)
        {
            Name = name;
            Parent = parent;
        }

        public bool HasParent(Guid id)
        {
            // True when any ancestor has the id, and never for the category's own id. Example: A
            // is the parent of B and B of C; C.HasParent(A.Id) checks B, then recurses into B,
            // whose Parent is A.
            return Parent != null && (Parent.Id == id || Parent.HasParent(id));
        }
    }

    public class ProductProductCategory : Join
    {
        private Guid ProductId { get; set; }
        public Guid ProductCategoryId { get; private set; }
        public virtual Product Product { get; private set; }
        public virtual ProductCategory ProductCategory { get; private set; }

        protected ProductProductCategory() { }

        public ProductProductCategory(Product product, ProductCategory productCategory)
        {
            Product = product;
            ProductCategory = productCategory;
        }
    }
}
