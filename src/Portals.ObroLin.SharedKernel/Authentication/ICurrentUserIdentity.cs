/*
 * Describes the identity of the current request: a CurrentUser snapshot with id, company id and
 * authentication flag, role checks, and building absolute URLs from relative paths with optional
 * query values.
 */
using System.Collections.Generic;

namespace Portals.ObroLin.SharedKernel.Authentication
{
    public interface ICurrentUserIdentity
    {
        CurrentUser User { get; }

        bool HasAnyRole(params string[] roles);

        string GetAbsoluteUrl(string path);

        string GetAbsoluteUrl(string path, IDictionary<string, object> queryValues);
    }

    public class CurrentUser
    {
        public CurrentUser(string id, string companyId, bool isAuthenticated)
        {
            Id = id;
            CompanyId = companyId;
            IsAuthenticated = isAuthenticated;
        }

        public string Id { get; }

        public string CompanyId { get; }

        public bool IsAuthenticated { get; }
    }
}
