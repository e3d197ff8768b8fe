/*
 * Returns the users the caller may see, narrowed by the query's role, company, company type and
 * search text. The current identity's roles decide which users are loaded. Admin or
 * engineering-partner loads every user, company-admin loads only users of the caller's own
 * company, and any other caller gets an empty set. The loaded users are then filtered in memory by
 * a role predicate and by a predicate that GetExpression builds and Handle compiles. They are
 * finally projected to UserDto lazily.
 */
using MediatR;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories.Sorting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.SharedKernel.Extensions;

namespace Portals.ObroLin.Core.SubDomain.Queries.Authentication
{
    internal class GetAllUsersQueryHandler : IQueryHandler<GetAllUsersQuery, IEnumerable<UserDto>>
    {
        private readonly ICurrentUserIdentity _currentUserIdentity;
        private readonly IRepository<User> _userRepository;

        public GetAllUsersQueryHandler(ICurrentUserIdentity currentUserIdentity,
                                       IRepository<User> userRepository)
        {
            _currentUserIdentity = currentUserIdentity;
            _userRepository = userRepository;
        }

        public async Task<IEnumerable<UserDto>> Handle(GetAllUsersQuery query,
                                                        CancellationToken cancellationToken)
        {
            var isAdmin = _currentUserIdentity.HasAnyRole("admin") || _currentUserIdentity.HasAnyRole("engineering-partner");
            var isCompanyAdmin = _currentUserIdentity.HasAnyRole("company-admin");
            // CompanyId is parsed for every caller, admins included, so a value that is not a GUID
            // makes Guid.Parse throw before any repository call.
            var currentUserCompanyId = Guid.Parse(_currentUserIdentity.User.CompanyId);
            
            IEnumerable<User> users = null;

            if (isAdmin)
            {
                users =
                    await _userRepository.GetAllAsync();
            }
            else
            {
                users =
                    await _userRepository.GetAllAsync(u =>
                        isCompanyAdmin &&
                        u.Company != null &&
                        u.Company.Id == currentUserCompanyId);
            }

            if (!String.IsNullOrEmpty(query.Role))
            {
                Func<User, bool> roleFilter = u => true;

                // A role not listed here keeps the accept-all default, so an unrecognised role
                // does not narrow the result.
                switch (query.Role)
                {
                    case "admin":
                    case "engineering-proposal-manager":
                    case "product-lead-manager":
                    case "detail-library-editor":
                        // These four roles are matched by name against the user's role
                        // assignments, while company-admin and investor are read from flags on
                        // User.
                        roleFilter = u => u.UserRoles.Any(ur => ur.Role.Name == query.Role);
                        break;
                    case "company-admin":
                        roleFilter = u => u.IsCompanyAdmin;
                        break;
                    case "investor":
                        roleFilter = u => u.IsInvestor;
                        break;

                }

                users = users.Where(roleFilter);
            }

            var expression = GetExpression(query);
            // The compiled predicate runs with LINQ to Objects over the users already loaded, so
            // this filter, like the role filter, runs in memory.
            users = users.Where(expression.Compile());

            // Select is deferred, so filtering and mapping happen only when the caller enumerates
            // the result.
            return users.Select(u => UserDto.FromDomain(u));
        }

        /// <summary>
        /// Starts from an always-true predicate and chains on conditions: company id and company
        /// type when given, then a text match chosen by FieldName. For example, with CompanyId set,
        /// CompanyType Unselected, Value "smith" and FieldName Email, the result is true And
        /// company-id match And email contains "smith".
        /// </summary>
        private Expression<Func<User, bool>> GetExpression(GetAllUsersQuery query)
        {
            Expression<Func<User, bool>> fullName = u => u.FullName.Contains(query.Value, StringComparison.CurrentCultureIgnoreCase);
            Expression<Func<User, bool>> email = u => u.Email.Contains(query.Value, StringComparison.CurrentCultureIgnoreCase);
            Expression<Func<User, bool>> companyName = u => u.Company != null && u.Company.Name.Contains(query.Value, StringComparison.CurrentCultureIgnoreCase);
            Expression<Func<User, bool>> projectName = u => u.CreatedByRequest != null && u.CreatedByRequest.ProjectName.Contains(query.Value);
            Expression<Func<User, bool>> location = u => u.Address != null && u.Address.ContainsValue(query.Value);
            Expression<Func<User, bool>> userCompanyFilter = u => u.Company != null && u.Company.Id == query.CompanyId;
            Expression<Func<User, bool>> companyTypefilter = u => u.Company != null && (int)u.Company.CompanyType == (int)query.CompanyType;
            Expression<Func<User, bool>> further = u => true;

            if (query.CompanyId.HasValue)
                further = further.And(userCompanyFilter);

            if (query.CompanyType != CompanyType.Unselected)
                further = further.And(companyTypefilter);

            // A blank or whitespace Value skips the text search entirely, and FieldName is then
            // ignored.
            if (string.IsNullOrWhiteSpace(query.Value))
                return further;

            switch (query.FieldName)
            {
                case UserFieldName.Name:
                    further = further.And(fullName);
                    break;
                case UserFieldName.Email:
                    further = further.And(email);
                    break;
                case UserFieldName.CompanyName:
                    further = further.And(companyName);
                    break;
                case UserFieldName.ProjectName:
                    further = further.And(projectName);
                    break;
                case UserFieldName.Location:
                    further = further.And(location);
                    break;
                default:
                    // Any other FieldName searches all five fields, so a user matches when any one
                    // of them contains the value.
                    further = further.And(fullName.Or(email).Or(companyName).Or(projectName).Or(location));
                    break;
            }

            return further;
        }


    }
}
