/*
 * Returns a lightweight list of users, narrowed first by an optional role key and then by an
 * optional text search over email and full name. Handle picks one repository call based on the
 * role, applies the predicate built by GetExpression to the fetched users, and maps each remaining
 * user to MiniUserDto. The role narrowing and the text filter are independent, so both can apply
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Authentication.Repositories;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Queries.Authentication
{
    internal class GetAllMiniUsersQueryHandler : IQueryHandler<GetAllMiniUsersQuery, IEnumerable<MiniUserDto>>
    {
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IUserRepository _userRepository;

        public GetAllMiniUsersQueryHandler(ICurrentUserIdentity currentUserIdentity, IUserRepository userRepository)
        {
            _currentUserIdentity = currentUserIdentity;
            _userRepository = userRepository;
        }

        public async Task<IEnumerable<MiniUserDto>> Handle(GetAllMiniUsersQuery query, CancellationToken cancellationToken)
        {
            IEnumerable<User> users = null;

            // A null or empty role means no role narrowing, so every user is fetched.
            if (string.IsNullOrEmpty(query.Role))
            {
                users = await _userRepository.GetAllAsync();
            }
            else
            {
                // Four keys map to role membership, while company-admin and investor read flags on
                // the user instead. Any other string falls through to all users rather than
                // failing.
                switch (query.Role)
                {
                    case "admin":
                        users = await _userRepository.GetAllInRole("admin");
                        break;
                    case "engineering-proposal-manager":
                        users = await _userRepository.GetAllInRole("engineering-proposal-manager");
                        break;
                    case "product-lead-manager":
                        users = await _userRepository.GetAllInRole("product-lead-manager");
                        break;
                    case "detail-library-editor":
                        users = await _userRepository.GetAllInRole("detail-library-editor");
                        break;
                    case "company-admin":
                        users = await _userRepository.GetAllAsync(u => u.IsCompanyAdmin);
                        break;
                    case "investor":
                        users = await _userRepository.GetAllAsync(u => u.IsInvestor);
                        break;
                    default:
                        users = await _userRepository.GetAllAsync();
                        break;
                }
            }

            // The filter runs in memory on users already fetched, so the text search never narrows
            // the repository call itself.
            var filter = GetExpression(query);
            users = users.Where(filter.Compile());

            // Selection is deferred: the filter and the mapping run when the caller enumerates the
            // result, and again on each enumeration.
            return users.Select(MiniUserDto.FromDomain);
        }

        private Expression<Func<User, bool>> GetExpression(GetAllMiniUsersQuery query)
        {
            // An empty Value matches everyone. Otherwise a case-insensitive substring hit on
            // either field keeps the user, so Value "ann" keeps a user whose FullName is "Joanne
            // Lee".
            return u => string.IsNullOrEmpty(query.Value) ||
                       u.Email.Contains(query.Value, StringComparison.CurrentCultureIgnoreCase) ||
                       u.FullName.Contains(query.Value, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
