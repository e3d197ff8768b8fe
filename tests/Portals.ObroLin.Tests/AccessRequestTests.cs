/*
 * Integration tests that drive the access-request flow over HTTP through PortalFactory: anonymous
 * submission and validation, the admin notification mail, acceptance with a registration link,
 * assignment to affiliate companies, and rejection. Each test uses a signed-in admin client and
 * reads requests back through Portal.FindRequest. State rules are checked through 400 responses
 * and their messages.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Portals.ObroLin.Tests
{
    /// <summary>
    /// xUnit gives every class in this collection the same PortalFactory instance, and each test
    /// here looks its records up by its own e-mail addresses and company names.
    /// </summary>
    [Collection(PortalCollection.Name)]
    public class AccessRequestTests
    {
        private readonly PortalFactory _factory;

        public AccessRequestTests(PortalFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task RequestIsMailedToAdminsAndAcceptedWithARegistrationLink()
        {
            var anonymous = _factory.CreateClient();
            var admin = await _factory.SignedInClient();

            // A request with blank required fields must be refused with a validation message and
            // must not be stored; the admin list check below confirms the second point by looking
            // for its last name.
            var blank = await anonymous.PostJson("/api/requests", new { firstName = "", lastName = "Nobody", email = "", companyName = "", companyType = "Client", projectName = "", zipCode = "", stateCode = "TX", city = "" });
            var created = await anonymous.PostJson("/api/requests", new { firstName = "Ann", lastName = "Requester", email = "ann@request.test", companyName = "Lee Build", companyType = "Client", projectName = "Tower A", zipCode = "10002", stateCode = "NY", city = "NYC" });

            Assert.Equal(HttpStatusCode.BadRequest, blank.StatusCode);
            Assert.Contains("The FirstName field is required.", await blank.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.OK, created.StatusCode);
            // Submitting the request must produce mail to the admin address before the request is
            // read back as Pending.
            await _factory.WaitForMail("admin@obrolin.local", "New Access Request Submitted", "Ann Requester");
            Assert.DoesNotContain((await admin.GetJson("/api/requests")).EnumerateArray(), r => r.GetProperty("lastName").GetString() == "Nobody");
            var request = await Portal.FindRequest(admin, "ann@request.test");
            Assert.Equal("Pending", request.GetProperty("requestState").GetString());

            (await admin.PostAsync($"/api/requests/{request.GetProperty("id").GetGuid()}/accept", null)).EnsureSuccessStatusCode();

            // The request is read again after acceptance, and the token checked in the mail and in
            // the by-token lookup is taken from that accepted request.
            var token = (await Portal.FindRequest(admin, "ann@request.test")).GetProperty("token").GetString();
            var mail = await _factory.WaitForMail("ann@request.test", "ObroLin Detial Library Access");
            Assert.Contains($"auth/complete-registration/{token}", mail);
            // The by-token lookup works for an anonymous client and reports the accepted state.
            var byToken = await anonymous.GetJson($"/api/requests/by-token/{token}");
            Assert.Equal("Accepted", byToken.GetProperty("requestState").GetString());
        }

        [Fact]
        public async Task AssigningToAnAffiliateMailsItsEmployees()
        {
            var admin = await _factory.SignedInClient();
            var affiliate = await Portal.CreateCompany(admin, "Assign Affiliate", "Affiliate");
            await Portal.CreateUser(admin, "worker@assign.test", affiliate);
            var request = await Portal.CreateAcceptedRequest(admin, _factory.CreateClient(), "client@assign.test");

            // assigneeIds holds company ids, not user ids, and the mail is expected to reach an
            // employee of the assigned affiliate.
            var assigned = await admin.PostJson("/api/requests/assign", new { requestId = request.GetProperty("id").GetGuid(), assigneeIds = new[] { affiliate } });

            Assert.Equal(HttpStatusCode.OK, assigned.StatusCode);
            await _factory.WaitForMail("worker@assign.test", "New Access Request Assigned to Your Company", "client");
            var assignees = (await Portal.FindRequest(admin, "client@assign.test")).GetProperty("assignees");
            Assert.Equal(affiliate, assignees.EnumerateArray().Single().GetProperty("id").GetGuid());
        }

        [Fact]
        public async Task RequestsAreOnlyAssignedToAffiliatesAndAcceptedOnesAreNotRejected()
        {
            var admin = await _factory.SignedInClient();
            var client = await Portal.CreateCompany(admin, "Not An Affiliate", "Client");
            var affiliate = await Portal.CreateCompany(admin, "Beside An Affiliate", "Affiliate");
            var request = await Portal.CreateAcceptedRequest(admin, _factory.CreateClient(), "rules@assign.test");
            var id = request.GetProperty("id").GetGuid();

            // A list with only a client company and a list mixing a client with an affiliate are
            // both expected to be refused, so one non-affiliate fails the whole assignment.
            var assigned = await admin.PostJson("/api/requests/assign", new { requestId = id, assigneeIds = new[] { client } });
            var mixed = await admin.PostJson("/api/requests/assign", new { requestId = id, assigneeIds = new[] { client, affiliate } });
            // Rejecting a request that is already accepted must fail, and the state check below
            // shows that the request stays Accepted.
            var rejected = await admin.PostAsync($"/api/requests/{id}/reject", null);

            Assert.Equal(HttpStatusCode.BadRequest, assigned.StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, mixed.StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, rejected.StatusCode);
            Assert.Contains("Cannot reject an already accepted response.", await rejected.Content.ReadAsStringAsync());
            Assert.Equal("Accepted", (await Portal.FindRequest(admin, "rules@assign.test")).GetProperty("requestState").GetString());
        }

        [Fact]
        public async Task PendingRequestIsRejectedAndCannotBeAssignedAnymore()
        {
            var admin = await _factory.SignedInClient();
            var affiliate = await Portal.CreateCompany(admin, "Late Affiliate", "Affiliate");
            (await _factory.CreateClient().PostJson("/api/requests", new { firstName = "Rae", lastName = "Rejected", email = "rae@reject.test", companyName = "R", companyType = "Client", projectName = "P", zipCode = "10002", stateCode = "NY", city = "NYC" })).EnsureSuccessStatusCode();
            var id = (await Portal.FindRequest(admin, "rae@reject.test")).GetProperty("id").GetGuid();

            (await admin.PostAsync($"/api/requests/{id}/reject", null)).EnsureSuccessStatusCode();
            // Once a request is rejected, assigning it must be refused with its own message.
            var assigned = await admin.PostJson("/api/requests/assign", new { requestId = id, assigneeIds = new[] { affiliate } });

            Assert.Equal("Rejected", (await Portal.FindRequest(admin, "rae@reject.test")).GetProperty("requestState").GetString());
            Assert.Equal(HttpStatusCode.BadRequest, assigned.StatusCode);
            Assert.Contains("Cannot assign a rejected response.", await assigned.Content.ReadAsStringAsync());
        }
    }
}
