/*
 * Helpers that drive the running portal through its HTTP API with a signed-in admin client, or
 * write straight to its database through a fresh DI scope. Create calls post first and then read
 * the new record back by exact name or email. They therefore depend on those values being unique
 * in the database shared by the whole test collection, because Single throws on zero or several
 * matches. CreateAcceptedRequest chains an anonymous post, a lookup and an admin accept, and each
 * database helper opens and disposes its own scope.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Web.Data;

namespace Portals.ObroLin.Tests
{
    public static class Portal
    {
        /// <summary>
        /// Shared address payload reused by CreateUser and by tests that update a user, so every
        /// such user gets the same contact details.
        /// </summary>
        public static readonly object Address = new { phone = "555-0100", fax = "555-0199", address1 = "12 Main St", cityName = "NYC", zipCode = "10002", countryId = 1, stateId = 33 };

        public static async Task<Guid> CreateCompany(HttpClient admin, string name, string companyType)
        {
            (await admin.PostJson("/api/companies", new { name, companyType, telroriaNo = "T-" + name })).EnsureSuccessStatusCode();
            // The query filters by type and search term, but the exact name match below is what
            // picks the record; a second company with the same name makes Single throw.
            var companies = await admin.GetJson($"/api/companies?companyType={companyType}&searchTerm={Uri.EscapeDataString(name)}");
            return companies.EnumerateArray().Single(c => c.GetProperty("name").GetString() == name).GetProperty("id").GetGuid();
        }

        public static async Task<Guid> CreateUser(HttpClient admin, string email, Guid companyId, string password = "User#2026")
        {
            (await admin.PostJson("/api/users", new { firstName = "First", lastName = email.Split('@')[0], email, password, companyId, isEnabled = true, address = Address })).EnsureSuccessStatusCode();
            return (await FindUser(admin, email)).GetProperty("id").GetGuid();
        }

        public static async Task<JsonElement> FindUser(HttpClient admin, string email)
        {
            // The API is asked to match on the Email field; Single on the exact address then fails
            // if the result holds none or more than one.
            var users = await admin.GetJson($"/api/users?fieldName=Email&value={Uri.EscapeDataString(email)}");
            return users.EnumerateArray().Single(u => u.GetProperty("email").GetString() == email);
        }

        public static async Task<JsonElement> CreateAcceptedRequest(HttpClient admin, HttpClient anonymous, string email)
        {
            (await anonymous.PostJson("/api/requests", new { firstName = "Ann", lastName = email.Split('@')[0], email, companyName = "Lee Build", companyType = "Client", projectName = "Tower A", zipCode = "10002", stateCode = "NY", city = "NYC" })).EnsureSuccessStatusCode();
            // The request id is known only after the anonymous post, so it is read back by email
            // through the admin listing before it can be accepted.
            var id = (await FindRequest(admin, email)).GetProperty("id").GetGuid();
            (await admin.PostAsync($"/api/requests/{id}/accept", null)).EnsureSuccessStatusCode();
            // Read again after accepting, so the returned element carries the state set by the
            // accept call rather than the state before it.
            return await FindRequest(admin, email);
        }

        public static async Task Store(PortalFactory factory, params object[] entities)
        {
            // A new scope gives this write its own context, which is disposed with the scope once
            // the save finishes.
            using (var scope = factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<ObroLinDbContext>();
                context.AddRange(entities);
                await context.SaveChangesAsync();
            }
        }

        public static async Task<ProjectCalculation> StoreCalculation(PortalFactory factory, string projectName, Action<ProjectCalculation> configure = null)
        {
            using (var scope = factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<ObroLinDbContext>();
                // Blueprints already in the database are preferred; only an empty table falls back
                // to the reflected list from ProjectCalculationTests.
                var bluePrints = await context.Set<PropertyBluePrint>().ToListAsync();
                var calculation = ProjectCalculation.GetEmpty(bluePrints.Count > 0 ? bluePrints : ProjectCalculationTests.BluePrints());
                calculation.ProjectName = projectName;
                // The chained assignment links the owner, GC and factory info records to this
                // calculation's Id before it is added.
                calculation.OwnerInfo.ProjectCalculationId = calculation.GCInfo.ProjectCalculationId = calculation.FactoryInfo.ProjectCalculationId = calculation.Id;
                // configure runs before Add and the save, so anything it sets is persisted;
                // passing null skips it.
                configure?.Invoke(calculation);
                context.Add(calculation);
                await context.SaveChangesAsync();
                return calculation;
            }
        }

        public static async Task Backdate(PortalFactory factory, string table, Guid id, DateTime creationDate)
        {
            using (var scope = factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<ObroLinDbContext>();
                // The doubled braces leave literal {0} and {1} in the SQL, and EF sends the date
                // and id as parameters for them; only the table name goes into the text itself.
                // The id is sent as uppercase text rather than as a Guid.
                await context.Database.ExecuteSqlRawAsync($"UPDATE \"{table}\" SET \"CreationDate\" = {{0}} WHERE \"Id\" = {{1}}", creationDate, id.ToString().ToUpperInvariant());
            }
        }

        public static async Task<JsonElement> FindRequest(HttpClient admin, string email)
        {
            // Lists every request and picks the one with this exact email, so a test that reuses
            // an email in the shared database makes Single throw.
            return (await admin.GetJson("/api/requests")).EnumerateArray().Single(r => r.GetProperty("email").GetString() == email);
        }
    }
}
