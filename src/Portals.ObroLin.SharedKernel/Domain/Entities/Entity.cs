/*
 * Base types for domain entities. Entity<TKey> carries an id, audit fields and a serial number,
 * and compares by id. Entity adds a Guid key assigned when the object is constructed. Join types
 * give join tables a common base, and one of them carries its own Guid id.
 */
using System;

namespace Portals.ObroLin.SharedKernel.Domain.Entities
{
    public interface IEntity
    {
    }

    public interface IEntity<TKey> : IEntity
    {
        TKey Id { get; }
    }

    public interface IAggregateRoot
    {
    }

    public interface IHaveAudits
    {
        DateTime CreationDate { get; }

        DateTime? ModificationDate { get; }

        string CreatedBy { get; }

        string ModifiedBy { get; }
    }

    public abstract class Entity<TKey> : IEntity<TKey>, IHaveAudits
    {
        public TKey Id { get; protected set; }

        public DateTime CreationDate { get; protected set; }

        public DateTime? ModificationDate { get; protected set; }

        public string CreatedBy { get; protected set; }

        public string ModifiedBy { get; protected set; }

        public int SerialNumber { get; protected set; }

        public override bool Equals(object obj)
        {
            // Equal when both are the same instance or share a non-null Id; the type test is on
            // Entity<TKey>, so different subclasses with the same Id compare equal.
            return obj is Entity<TKey> other && (ReferenceEquals(this, other) || Id != null && Id.Equals(other.Id));
        }

        public override int GetHashCode()
        {
            // Matches Equals: equal ids give equal hashes, and a null Id hashes to 0.
            return Id == null ? 0 : Id.GetHashCode();
        }
    }

    public abstract class Entity : Entity<Guid>
    {
        protected Entity()
        {
            // The key is set in code when the object is constructed, so a new entity already has
            // its id before it is saved.
            Id = Guid.NewGuid();
        }
    }

    public abstract class Join
    {
    }

    public abstract class JoinWithId : Join, IEntity<Guid>
    {
        public Guid Id { get; protected set; } = Guid.NewGuid();
    }
}
