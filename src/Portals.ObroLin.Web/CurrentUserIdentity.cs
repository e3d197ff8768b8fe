/*
 * Resolves the signed-in user for the current HTTP request from the name identifier claim. The
 * user entity is loaded from the database once per instance and cached, including when none is
 * found. The cached user backs the CurrentUser snapshot and the role checks. Role checks add
 * company admin and investor roles from user flags to the stored roles. Absolute URLs are built on
 * the configured ClientUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.Web.Data;

namespace Portals.ObroLin.Web
{
    public class CurrentUserIdentity : ICurrentUserIdentity
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ObroLinDbContext _context;
        private readonly string _clientUrl;
        private User _user;
        /// <summary>
        /// Tells "not looked up yet" apart from "looked up and not found", so a missing user is not
        /// queried again.
        /// </summary>
        private bool _loaded;

        public CurrentUserIdentity(IHttpContextAccessor httpContextAccessor, ObroLinDbContext context, IConfiguration configuration)
        {
            _httpContextAccessor = httpContextAccessor;
            _context = context;
            _clientUrl = configuration["ClientUrl"];
        }

        public CurrentUser User
        {
            get
            {
                var user = LoadUser();
                // An anonymous request gives a null id, the empty Guid as company id and
                // IsAuthenticated false; a user without a company also gets the empty Guid string.
                return new CurrentUser(user?.Id.ToString(), (user?.Company?.Id ?? Guid.Empty).ToString(), user != null);
            }
        }

        public bool HasAnyRole(params string[] roles)
        {
            var user = LoadUser();
            if (user == null)
            {
                return false;
            }

            var userRoles = user.UserRoles.Select(ur => ur.Role.Name).ToList();
            if (user.IsCompanyAdmin)
            {
                userRoles.Add(RoleNames.CompanyAdmin);
            }
            if (user.IsInvestor)
            {
                userRoles.Add(RoleNames.Investor);
            }
            // True when the user holds any of the requested roles; calling it with no roles
            // returns false.
            return roles.Any(userRoles.Contains);
        }

        public string GetAbsoluteUrl(string path)
        {
            // Slashes are trimmed on both sides so exactly one separates base and path: "base/"
            // and "/a" give "base/a".
            return $"{_clientUrl.TrimEnd('/')}/{path.TrimStart('/')}";
        }

        public string GetAbsoluteUrl(string path, IDictionary<string, object> queryValues)
        {
            // Keys and values are percent-escaped; Convert.ToString turns a null value into an
            // empty string. An empty dictionary still appends a "?".
            var query = queryValues.Select(v => $"{Uri.EscapeDataString(v.Key)}={Uri.EscapeDataString(Convert.ToString(v.Value))}");
            return GetAbsoluteUrl(path) + "?" + string.Join("&", query);
        }

        private User LoadUser()
        {
            if (!_loaded)
            {
                // No HTTP context or no claim leaves the id null and the user null; Guid.Parse
                // throws if the claim is not a Guid.
                var id = _httpContextAccessor.HttpContext?.User.FindFirstValue(ClaimTypes.NameIdentifier);
                // Find returns an already tracked user without querying, otherwise it queries by
                // key.
                _user = id == null ? null : _context.Users.Find(Guid.Parse(id));
                _loaded = true;
            }
            return _user;
        }
    }
}
