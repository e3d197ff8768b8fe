/*
 * End-to-end checks of project creation, assignment, update, deletion and visibility through the
 * shared test host. A project names its main contact either by new contact fields or by an
 * existing userId, and it may list extra assignees of either kind. New emails are sent a
 * registration link, while existing users get a view link. Both tests create their own users and
 * companies and check that users outside a project can neither list nor fetch it.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class ProjectTests
    {
        private readonly PortalFactory _factory;

        public ProjectTests(PortalFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task ProjectIsCreatedForItsAssigneesUpdatedAndDeleted()
        {
            var admin = await _factory.SignedInClient();
            // The member is a real user, so the assignee made for it is linked to a user record;
            // the other extra assignee is given only as contact fields.
            var member = await Portal.CreateUser(admin, "member@project.test", await Portal.CreateCompany(admin, "Project Member Co", "Affiliate"), "Member#2026");

            var created = await admin.PostJson("/api/projects", new
            {
                firstName = "Bo", lastName = "Kim", email = "bo@project.test", companyName = "Kim Dev", projectName = "Harbor", phone = "555-2", status = "Active", value = 125000,
                otherAssignees = new object[] { new { userId = member }, new { firstName = "Cy", lastName = "Park", email = "cy@project.test", companyName = "Park Co" } }
            });

            Assert.Equal(HttpStatusCode.OK, created.StatusCode);
            // The two new addresses, the contact and the unregistered assignee, are expected to
            // get registration links, while the existing member gets a view link instead.
            await _factory.WaitForMail("bo@project.test", "New Project Assigned to your Email at ObroLin Portal", "auth/complete-registration/");
            await _factory.WaitForMail("cy@project.test", "New Project Assigned to your Email at ObroLin Portal", "auth/complete-registration/");
            await _factory.WaitForMail("member@project.test", "New Project Assigned to your Email at ObroLin Portal", "View Project");
            var memberClient = await _factory.SignedInClient("member@project.test", "Member#2026");
            var memberProjects = await memberClient.GetJson("/api/projects");
            // Single relies on the member being on no other project in the shared database.
            var project = memberProjects.EnumerateArray().Single();
            var id = project.GetProperty("id").GetGuid();
            Assert.Equal("Harbor", project.GetProperty("projectName").GetString());
            // Creation is expected to give the project a positive number.
            Assert.True(project.GetProperty("number").GetInt32() > 0);
            Assert.Equal("Harbor", (await memberClient.GetJson($"/api/projects/{id}")).GetProperty("projectName").GetString());
            // An unknown id gives 404 rather than an empty body.
            Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"/api/projects/{Guid.NewGuid()}")).StatusCode);
            // Picks the assignee created from the existing user; the contact-only assignee has a
            // null user.
            var memberAssignee = project.GetProperty("otherAssignees").EnumerateArray().Single(a => a.GetProperty("user").ValueKind != System.Text.Json.JsonValueKind.Null);

            // Keeping only the member's assignee id in otherAssignees drops the other one, and
            // userId makes the member the main assignee.
            var updated = await admin.PutJson("/api/projects", new
            {
                id, userId = member, projectName = "Harbor II", status = "Completed", value = 150000,
                otherAssignees = new[] { new { id = memberAssignee.GetProperty("id").GetGuid(), userId = member } }
            });

            Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
            var byId = await admin.GetJson($"/api/projects/{id}");
            Assert.Equal("Harbor II", byId.GetProperty("projectName").GetString());
            Assert.Equal("Completed", byId.GetProperty("status").GetString());
            Assert.Equal("member@project.test", byId.GetProperty("assignedTo").GetProperty("email").GetString());
            Assert.Single(byId.GetProperty("otherAssignees").EnumerateArray());
            (await admin.PutJson("/api/projects", new { id, firstName = "Di", lastName = "Lee", email = "di@project.test", companyName = "Lee Co", projectName = "Harbor II", status = "Completed", otherAssignees = new object[0] })).EnsureSuccessStatusCode();
            // The previous PUT sent contact fields without userId and an empty assignee list,
            // which is expected to clear assignedTo and set the project's own email.
            var reassigned = await admin.GetJson($"/api/projects/{id}");
            Assert.Equal(System.Text.Json.JsonValueKind.Null, reassigned.GetProperty("assignedTo").ValueKind);
            Assert.Equal("di@project.test", reassigned.GetProperty("email").GetString());

            (await admin.DeleteAsync($"/api/projects/{id}")).EnsureSuccessStatusCode();

            // After the delete, the project no longer appears in the admin listing.
            Assert.DoesNotContain((await admin.GetJson("/api/projects")).EnumerateArray(), p => p.GetProperty("id").GetGuid() == id);
        }

        [Fact]
        public async Task ProjectNeedsOneNewEmailOrOneUserAndIsHiddenFromOthers()
        {
            var admin = await _factory.SignedInClient();
            var company = await Portal.CreateCompany(admin, "Outsider Co", "Client");
            var owner = await Portal.CreateUser(admin, "owner@hidden.test", company);
            await Portal.CreateUser(admin, "outsider@hidden.test", company, "Outsider#2026");

            // An email that already belongs to a user is rejected; that user has to be given by
            // userId instead.
            var existingEmail = await admin.PostJson("/api/projects", new { email = "owner@hidden.test", projectName = "Taken" });
            // A new email sent together with a userId is also rejected, so exactly one of the two
            // is allowed.
            var both = await admin.PostJson("/api/projects", new { email = "fresh@hidden.test", userId = owner, projectName = "Both" });
            (await admin.PostJson("/api/projects", new { userId = owner, projectName = "Hidden", status = "OnHold" })).EnsureSuccessStatusCode();

            Assert.Equal(HttpStatusCode.BadRequest, existingEmail.StatusCode);
            Assert.Contains("the user exists in the system", await existingEmail.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.BadRequest, both.StatusCode);
            // The admin sees the OnHold project that was created by userId alone.
            var hidden = (await admin.GetJson("/api/projects")).EnumerateArray().Single(p => p.GetProperty("projectName").GetString() == "Hidden");
            var outsider = await _factory.SignedInClient("outsider@hidden.test", "Outsider#2026");
            // The outsider shares the owner's company yet sees no projects and gets 404 on the
            // direct id, so a hidden project looks the same as a missing one.
            Assert.Empty((await outsider.GetJson("/api/projects")).EnumerateArray());
            Assert.Equal(HttpStatusCode.NotFound, (await outsider.GetAsync($"/api/projects/{hidden.GetProperty("id").GetGuid()}")).StatusCode);
        }
    }
}
