/*
 * EF Core implementation of the repository contract over ObroLinDbContext. Predicate reads go
 * through Where, which first runs the predicate in the database. If EF throws
 * InvalidOperationException, Where loads the whole set and filters in memory, and a
 * NullReferenceException counts as no match. Sorting is done in memory by reflection over the
 * loaded results. Add and Delete only change tracking; nothing is written until the unit of work
 * saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Authentication.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting;

namespace Portals.ObroLin.Web.Data
{
    public class Repository<T, TKey> : IRepository<T, TKey> where T : class
    {
        private readonly ObroLinDbContext _context;

        public Repository(ObroLinDbContext context)
        {
            _context = context;
        }

        public Task<IEnumerable<T>> GetAllAsync(params SortingField[] sortingFields) => GetAllAsync(_ => true, sortingFields);

        public async Task<IEnumerable<T>> GetAllAsync(Expression<Func<T, bool>> predicate, params SortingField[] sortingFields)
        {
            var items = await Where(predicate);
            // OrderBy is stable and fields are applied in reverse, so the first field becomes the
            // main sort. Fields (Name, Date) sort by Date, then by Name, which leaves rows ordered
            // by Name with ties ordered by Date.
            foreach (var field in sortingFields.Reverse())
            {
                // Each field name must match a public property of T.
                var property = typeof(T).GetProperty(field.Name);
                items = field.Direction == SortDirection.Desc
                    ? items.OrderByDescending(property.GetValue).ToList()
                    : items.OrderBy(property.GetValue).ToList();
            }
            return items;
        }

        /// <summary>
        /// FindAsync returns an already tracked instance if there is one, otherwise queries by key,
        /// and gives null when nothing matches.
        /// </summary>
        public async Task<T> GetByIdAsync(TKey id) => await _context.Set<T>().FindAsync(id);

        public async Task<T> GetFirstOrDefaultAsync(Expression<Func<T, bool>> predicate) => (await Where(predicate)).FirstOrDefault();

        /// <summary>
        /// All matches are loaded first; SingleOrDefault throws when more than one row matches.
        /// </summary>
        public async Task<T> GetSingleOrDefaultAsync(Expression<Func<T, bool>> predicate) => (await Where(predicate)).SingleOrDefault();

        public async Task<bool> AnyAsync(Expression<Func<T, bool>> predicate) => (await Where(predicate)).Any();

        public void Add(T entity) => _context.Set<T>().Add(entity);

        public void Delete(T entity) => _context.Set<T>().Remove(entity);

        /// <summary>
        /// The entity is looked up synchronously by key before removal.
        /// </summary>
        public void Delete(TKey id) => Delete(_context.Set<T>().Find(id));

        /// <summary>
        /// A compiled predicate that reaches through a null reference, such as a user with no
        /// company, counts as non-matching instead of failing the whole query.
        /// </summary>
        private static bool MatchesWithNullsAsFalse(Func<T, bool> matches, T item)
        {
            try
            {
                return matches(item);
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        private async Task<List<T>> Where(Expression<Func<T, bool>> predicate)
        {
            try
            {
                return await _context.Set<T>().Where(predicate).ToListAsync();
            }
            catch (InvalidOperationException)
            {
                var matches = predicate.Compile();
                return (await _context.Set<T>().ToListAsync()).Where(item => MatchesWithNullsAsFalse(matches, item)).ToList();
            }
        }
    }

    public class Repository<T> : Repository<T, Guid>, IRepository<T> where T : class
    {
        public Repository(ObroLinDbContext context) : base(context)
        {
        }
    }

    public class UserRepository : Repository<User>, IUserRepository
    {
        public UserRepository(ObroLinDbContext context) : base(context)
        {
        }

        public async Task<IReadOnlyCollection<User>> GetAllInRole(string roleName, params SortingField[] sortingFields)
        {
            // Users with a role of the given name, sorted as in GetAllAsync.
            return (await GetAllAsync(u => u.UserRoles.Any(ur => ur.Role.Name == roleName), sortingFields)).ToList();
        }
    }
}
