/*
 * Generic data access contract for entities of type T keyed by TKey. It covers reads with an
 * optional predicate and sorting fields, lookup by key, existence checks, and adding or deleting.
 * The single-parameter form fixes the key to Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting;

namespace Portals.ObroLin.SharedKernel.Domain.Repositories
{
    public interface IRepository<T, TKey> where T : class
    {
        Task<IEnumerable<T>> GetAllAsync(params SortingField[] sortingFields);

        Task<IEnumerable<T>> GetAllAsync(Expression<Func<T, bool>> predicate, params SortingField[] sortingFields);

        Task<T> GetByIdAsync(TKey id);

        Task<T> GetFirstOrDefaultAsync(Expression<Func<T, bool>> predicate);

        Task<T> GetSingleOrDefaultAsync(Expression<Func<T, bool>> predicate);

        Task<bool> AnyAsync(Expression<Func<T, bool>> predicate);

        void Add(T entity);

        void Delete(T entity);

        void Delete(TKey id);
    }

    public interface IRepository<T> : IRepository<T, Guid> where T : class
    {
    }
}
