/*
 * Checks who may see an engineering proposal and its snapshots. The first test builds a proposal
 * for an existing user directly through the database context and UserManager. It then signs in as
 * that owner and as a second user of the same company. The second test registers a new user from a
 * proposal's token and checks the snapshot this records.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.Web.Data;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class EngineeringProposalTests
    {
        private readonly PortalFactory _factory;

        public EngineeringProposalTests(PortalFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task ProposalsAreShownToManagersAndToTheirOwnUserOnly()
        {
            var admin = await _factory.SignedInClient();
            var company = await Portal.CreateCompany(admin, "Proposal Co", "Client");
            // Owner and stranger share one company, so seeing proposals must depend on the user,
            // not the company.
            await Portal.CreateUser(admin, "owner@proposal.test", company, "Owner#2026");
            await Portal.CreateUser(admin, "stranger@proposal.test", company, "Stranger#2026");
            EngineeringProposal proposal;
            // A scope gives a short-lived database context and user manager for direct inserts
            // outside the API.
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<ObroLinDbContext>();
                var user = await scope.ServiceProvider.GetRequiredService<UserManager<User>>().FindByEmailAsync("owner@proposal.test");
                proposal = EngineeringProposal.ForExistingUser(user, "Proposal Tower", "notes", null,
                    new[] { new PanelSpecification("Wall", 2500, 4) }, DateTime.Today, null, null, new TelroriaFile("quote.pdf", "ep/quote.pdf"), 5000, new TelroriaFile[0], null);
                context.Add(proposal);
                // The proposal is saved first, and the snapshot built from it is added in a second
                // save.
                await context.SaveChangesAsync();
                context.Add(new EngineeringProposalSnapshot(proposal));
                await context.SaveChangesAsync();
            }
            var owner = await _factory.SignedInClient("owner@proposal.test", "Owner#2026");
            var stranger = await _factory.SignedInClient("stranger@proposal.test", "Stranger#2026");

            var own = await owner.GetJson($"/api/engineering-proposals/{proposal.Id}");
            var managerList = await admin.GetJson("/api/engineering-proposals");

            Assert.Equal("Proposal Tower", own.GetProperty("projectName").GetString());
            // The proposal was built with a 5000 fee and one panel specification of 2500, and the
            // per-square-foot value read back is expected to be exactly 2.
            Assert.Equal(2m, own.GetProperty("feePerSqFt").GetDecimal());
            Assert.Equal("owner@proposal.test", own.GetProperty("email").GetString());
            // The admin's list includes proposals of other users.
            Assert.Contains(managerList.EnumerateArray(), p => p.GetProperty("id").GetGuid() == proposal.Id);
            // The owner's list holds exactly their own proposal.
            Assert.Equal(proposal.Id, (await owner.GetJson("/api/engineering-proposals")).EnumerateArray().Single().GetProperty("id").GetGuid());
            Assert.Single((await owner.GetJson($"/api/engineering-proposals/{proposal.Id}/snapshots")).EnumerateArray());
            // The stranger gets an empty list and a 404 for the proposal itself.
            Assert.Empty((await stranger.GetJson("/api/engineering-proposals")).EnumerateArray());
            Assert.Equal(HttpStatusCode.NotFound, (await stranger.GetAsync($"/api/engineering-proposals/{proposal.Id}")).StatusCode);
            // The snapshot list gives the stranger an empty array rather than a 404.
            Assert.Empty((await stranger.GetJson($"/api/engineering-proposals/{proposal.Id}/snapshots")).EnumerateArray());
        }

        [Fact]
        public async Task RegisteringFromAProposalTokenRecordsASnapshot()
        {
            // Built for a not-yet-registered user; storing it gives the Token used for
            // registration below.
            var proposal = EngineeringProposal.ForNewUser("Eve", "New", "eve@proposal.test", "Eve Co", "Riverside", null, "555", null,
                new[] { new PanelSpecification("Wall", 1000, 2) }, DateTime.Today, null, null, new TelroriaFile("quote.pdf", "ep/eve.pdf"), 3000, new[] { new TelroriaFile("a.dwg", "ep/a.dwg") }, null);
            await Portal.Store(_factory, proposal);

            // An anonymous client completes registration using only the proposal token, a
            // password, a title and an address.
            var registered = await _factory.CreateClient().PostJson("/api/auth/complete-registration", new { token = proposal.Token, password = "Eve#2026x", title = "Owner", address = Portal.Address });

            Assert.Equal(HttpStatusCode.OK, registered.StatusCode);
            var eve = await _factory.SignedInClient("eve@proposal.test", "Eve#2026x");
            var snapshot = (await eve.GetJson($"/api/engineering-proposals/{proposal.Id}/snapshots")).EnumerateArray().Single();
            // The snapshot recorded during registration names "System" as its creator and carries
            // the new user's email and the proposal's drawing path.
            Assert.Equal("System", snapshot.GetProperty("createdBy").GetString());
            Assert.Equal("eve@proposal.test", snapshot.GetProperty("user").GetProperty("email").GetString());
            Assert.Equal("ep/a.dwg", snapshot.GetProperty("drawings").EnumerateArray().Single().GetProperty("physicalPath").GetString());
        }
    }
}
