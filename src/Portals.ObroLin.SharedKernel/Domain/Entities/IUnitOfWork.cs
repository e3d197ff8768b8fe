/*
 * Persists pending changes, returning a count from the implementation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.SharedKernel.Domain.Entities
{
    public interface IUnitOfWork
    {
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
    }
}
