/*
 * Extends the generic user repository with a role query. GetAllInRole takes a role name, such as a
 * RoleNames constant, plus zero or more sorting fields.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.Authentication.Repositories
{
    public interface IUserRepository : IRepository<User>
    {
        Task<IReadOnlyCollection<User>> GetAllInRole(string roleName, params SortingField[] sortingFields);
    }
}
