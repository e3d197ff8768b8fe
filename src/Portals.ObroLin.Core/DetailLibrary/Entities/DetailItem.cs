/*
 * Models a library of detail items filed under a tree of categories. Category points up to its
 * Parent and exposes its children through a read-only view of a private list. DetailItem carries a
 * number, name, file and thumbnail, and reaches categories only through DetailItemCategory join
 * rows. Both the DetailItem constructor and Update pass the category list through SetCategories,
 * which builds fresh join rows and hands them to ComplexUpdate on the existing collection.
 */
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.Core.DetailLibrary.Entities
{
    public class Category : Entity, IAggregateRoot
    {
        public string Name { get;  private set; }

    
        public virtual Category Parent { get; private set; }
        /// <summary>
        /// AsReadOnly wraps the private _children list, so callers see later additions to it but
        /// cannot add or remove through this property.
        /// </summary>
        public virtual IReadOnlyCollection<Category> Children => _children.AsReadOnly();
        public virtual ICollection<DetailItemCategory> CategoryDetailItems { get; private set; } = new HashSet<DetailItemCategory>();
        readonly List<Category> _children = new List<Category>();

        protected Category() { }

        public Category(string name, Category parent)
        {
            this.Name = name;
            this.Parent = parent;
        }

        public void UpdateName(string name)
        {
            this.Name = name;
        }

    }

    public class DetailItem : Entity, IAggregateRoot
    {
        /// <summary>
        /// Number and Name have public setters, so they can also change outside Update.
        /// </summary>
        public string Number { get;  set; }
        public string Name { get;  set; }

        public virtual TelroriaFile File { get; set; }
        public virtual TelroriaFile Thumbnail { get; set; }
        public virtual ICollection<DetailItemCategory> DetailItemCategories { get; private set; } = new HashSet<DetailItemCategory>();

        protected DetailItem() { }

        public DetailItem(string number, string name, TelroriaFile file, TelroriaFile thumbnail, IEnumerable<Category> categories)
        {
            this.Number = number;
            this.Name = name;
            this.File = file;
            this.Thumbnail = thumbnail;
            SetCategories(categories);
        }

        public void Update(string number, string name, TelroriaFile file, TelroriaFile thumbnail, IEnumerable<Category> categories)
        {
            Number = number;
            Name = name;
            File = file;
            Thumbnail = thumbnail;
            SetCategories(categories);
        }

        /// <summary>
        /// Builds one new join row per category, each pointing back at this item, and passes a
        /// selector that picks each row's Category. The Select is lazy, so the rows are created
        /// only when ComplexUpdate enumerates them. A null categories argument makes Select throw
        /// ArgumentNullException.
        /// </summary>
        void SetCategories(IEnumerable<Category> categories)
        {
            var updatedDetailItemCategories = categories
                .Select(c => new DetailItemCategory(this, c));

            DetailItemCategories.ComplexUpdate(updatedDetailItemCategories, d => d.Category);
        }
    }

    public class DetailItemCategory : Join
    {
      
        Guid DetailItemId { get; set; }

        public Guid CategoryId { get; private set; }

        public virtual DetailItem DetailItem { get; private set; }
        public virtual Category Category { get; private set; }

        protected DetailItemCategory() { }

        /// <summary>
        /// Sets only the two navigation properties; neither CategoryId nor DetailItemId is assigned
        /// here.
        /// </summary>
        public DetailItemCategory(DetailItem detailItem, Category category)
        {
            this.DetailItem = detailItem;
            this.Category = category;
        }
    }
}
