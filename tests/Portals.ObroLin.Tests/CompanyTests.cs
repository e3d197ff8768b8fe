/*
 * Drives the company API with a signed-in admin client. It adds, edits, searches and deletes
 * companies, and checks the validation errors. A company that still has a user attached cannot be
 * deleted. Search is filtered by company type and matches the term against the name or the
 * Telroria number.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class CompanyTests
    {
        private readonly PortalFactory _factory;

        public CompanyTests(PortalFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task CompaniesAreAddedEditedFoundAndDeleted()
        {
            var admin = await _factory.SignedInClient();
            // Created as an Affiliate, then retyped below, so the type-filtered searches show the
            // edit took effect.
            var id = await Portal.CreateCompany(admin, "Northwind Panels", "Affiliate");

            var edited = await admin.PutJson("/api/companies", new { id, name = "Northwind Prefab", companyType = "EngineeringPartner", telroriaNo = "NW-9" });

            Assert.Equal(HttpStatusCode.OK, edited.StatusCode);
            var company = await admin.GetJson($"/api/companies/{id}");
            Assert.Equal("Northwind Prefab", company.GetProperty("name").GetString());
            Assert.Equal("EngineeringPartner", company.GetProperty("companyType").GetString());
            // The edit sends "NW-9", yet the test reads the value back as an integer and expects
            // it to be positive.
            Assert.True(company.GetProperty("telroriaNo").GetInt32() > 0);
            // Searching "PREFAB" finds "Prefab", so the match ignores case.
            var found = await admin.GetJson("/api/companies?companyType=EngineeringPartner&searchTerm=PREFAB");
            Assert.Equal(id, found.EnumerateArray().Single().GetProperty("id").GetGuid());
            // The same term under the old type finds nothing, since the filter uses the current
            // type.
            Assert.Empty((await admin.GetJson("/api/companies?companyType=Affiliate&searchTerm=prefab")).EnumerateArray());

            (await admin.DeleteAsync($"/api/companies/{id}")).EnsureSuccessStatusCode();

            // After deletion the search that found the company returns empty.
            Assert.Empty((await admin.GetJson("/api/companies?companyType=EngineeringPartner&searchTerm=prefab")).EnumerateArray());
        }

        [Fact]
        public async Task CompanyNeedsANameAndATypeAndKeepsItsEmployees()
        {
            var admin = await _factory.SignedInClient();
            var id = await Portal.CreateCompany(admin, "Staffed Co", "Client");
            // Attaching one user is what makes the later delete fail.
            await Portal.CreateUser(admin, "staff@staffed.test", id);

            // An empty name fails validation with the message asserted below.
            var unnamed = await admin.PostJson("/api/companies", new { name = "", companyType = "Client" });
            // Omitting companyType is also a bad request.
            var untyped = await admin.PostJson("/api/companies", new { name = "No Type" });
            var deleted = await admin.DeleteAsync($"/api/companies/{id}");

            Assert.Equal(HttpStatusCode.BadRequest, unnamed.StatusCode);
            Assert.Contains("'Name' must not be empty.", await unnamed.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.BadRequest, untyped.StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, deleted.StatusCode);
            Assert.Contains("Cannot delete a company with existing employees.", await deleted.Content.ReadAsStringAsync());
            Assert.Equal("Staffed Co", (await admin.GetJson($"/api/companies/{id}")).GetProperty("name").GetString());
        }
    
        [Fact]
        public async Task SearchMatchesNameOrTelroriaNumberAndSkipsCompaniesWithoutOne()
        {
            var admin = await _factory.SignedInClient();
            (await admin.PostJson("/api/companies", new { name = "Unnumbered Builders", companyType = "Affiliate" })).EnsureSuccessStatusCode();
            (await admin.PostJson("/api/companies", new { name = "Numbered Builders", companyType = "Affiliate", telroriaNo = "ZX-77" })).EnsureSuccessStatusCode();

            // "ZX-7" is a prefix of "ZX-77", so partial numbers match; Single shows the unnumbered
            // company is not caught by it.
            var byNumber = await admin.GetJson("/api/companies?companyType=Affiliate&searchTerm=ZX-7");
            // A lowercase name fragment finds the company that has no number.
            var byName = await admin.GetJson("/api/companies?companyType=Affiliate&searchTerm=unnumbered");

            Assert.Equal("Numbered Builders", byNumber.EnumerateArray().Single().GetProperty("name").GetString());
            Assert.Equal("Unnumbered Builders", byName.EnumerateArray().Single().GetProperty("name").GetString());
        }
    }
}
