/*
 * Integration tests for account lifecycles through the HTTP API. They cover completing
 * registration from access-request, project, quote and calculation invitations, e-mail
 * confirmation, password reset mail, login lockout, and user management by admins and company
 * admins. Registration tokens come from request data, from links in captured mail, or from stored
 * entities. Some tests read the database or UserManager through a fresh service scope to check
 * what HTTP responses don't expose.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Web.Data;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class AccountTests
    {
        private readonly PortalFactory _factory;

        public AccountTests(PortalFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task InvitationCompletesIntoAUserWhoCanSignIn()
        {
            var anonymous = _factory.CreateClient();
            var admin = await _factory.SignedInClient();
            var token = (await Portal.CreateAcceptedRequest(admin, anonymous, "invited@register.test")).GetProperty("token").GetString();

            var invitation = await anonymous.GetJson($"/api/auth/invitations/{token}");
            var unknown = await anonymous.PostJson("/api/auth/complete-registration", new { token = "no-such-token", password = "Invited#2026", title = "PM", address = Portal.Address });
            var completed = await anonymous.PostJson("/api/auth/complete-registration", new { token, password = "Invited#2026", title = "PM", address = Portal.Address });

            Assert.Equal("invited@register.test", invitation.GetProperty("email").GetString());
            Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
            Assert.Equal(HttpStatusCode.OK, completed.StatusCode);
            await _factory.SignedInClient("invited@register.test", "Invited#2026");
            var user = await Portal.FindUser(admin, "invited@register.test");
            // The new user must carry a company, the address given at registration, and a link
            // back to the request whose token was used.
            Assert.Equal("Lee Build", user.GetProperty("company").GetProperty("name").GetString());
            Assert.Equal("555-0199", user.GetProperty("address").GetProperty("fax").GetString());
            Assert.Equal(token, user.GetProperty("createdByRequest").GetProperty("token").GetString());
            // Five wrong passwords in a row must lock the account. Because Login signs in with
            // lockoutOnFailure set, the correct password that follows still gets 401.
            for (var i = 0; i < 5; i++)
            {
                await anonymous.PostJson("/api/auth/login", new { email = "invited@register.test", password = "Wrong#2026" });
            }
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostJson("/api/auth/login", new { email = "invited@register.test", password = "Invited#2026" })).StatusCode);
        }

        [Fact]
        public async Task ProjectAssigneeInvitationLinksTheNewUserToTheProject()
        {
            var admin = await _factory.SignedInClient();
            (await admin.PostJson("/api/projects", new { email = "owner@assignee.test", firstName = "Own", lastName = "Er", projectName = "Invite Tower", status = "Active", otherAssignees = new[] { new { firstName = "Ida", lastName = "Assignee", email = "ida@assignee.test", companyName = "Ida Co" } } })).EnsureSuccessStatusCode();
            var mail = await _factory.WaitForMail("ida@assignee.test", "New Project Assigned to your Email at ObroLin Portal");
            // The token is the 36 characters after the link prefix, which is the length of a GUID
            // in its hyphenated form (32 hex digits plus 4 hyphens).
            var token = mail.Split("auth/complete-registration/")[1].Substring(0, 36);

            // Without a title the registration is expected to fail with 400, and the same token
            // must still work afterwards for the complete request.
            var incomplete = await _factory.CreateClient().PostJson("/api/auth/complete-registration", new { token, password = "Ida#2026", address = Portal.Address });
            var completed = await _factory.CreateClient().PostJson("/api/auth/complete-registration", new { token, password = "Ida#2026", title = "Engineer", address = Portal.Address });

            Assert.Equal(HttpStatusCode.BadRequest, incomplete.StatusCode);
            Assert.Equal(HttpStatusCode.OK, completed.StatusCode);
            var ida = await _factory.SignedInClient("ida@assignee.test", "Ida#2026");
            var projects = await ida.GetJson("/api/projects");
            // The invited assignee sees exactly the one project that named them.
            Assert.Equal("Invite Tower", projects.EnumerateArray().Single().GetProperty("projectName").GetString());
        }

        [Fact]
        public async Task QuoteAndCalculationInvitationsHandTheirRecordToTheNewUser()
        {
            var admin = await _factory.SignedInClient();
            (await _factory.CreateClient().PostJson("/api/product-quotes", new { firstName = "Quin", lastName = "Quote", email = "quin@invite.test", companyName = "Q Co", projectName = "Quoted Home", stateId = 14, productSpecifications = new object[0] })).EnsureSuccessStatusCode();
            var quoteId = (await admin.GetJson("/api/product-quotes")).EnumerateArray().Single(q => q.GetProperty("email").GetString() == "quin@invite.test").GetProperty("id").GetGuid();
            (await admin.PutJson("/api/product-quotes/status", new { id = quoteId, status = "Quoted", quoteAmount = 100 })).EnsureSuccessStatusCode();
            var quoteToken = (await _factory.WaitForMail("quin@invite.test", "Product Quote Request Accepted")).Split("auth/complete-registration/")[1].Substring(0, 36);
            // StoreCalculation takes the factory rather than a client, and the callback fills in
            // the owner. The owner's invitation token is then read back from
            // calculation.OwnerInfo.
            var calculation = await Portal.StoreCalculation(_factory, "Invited Calculation", pc =>
            {
                pc.OwnerInfo.FirstName = "Cal";
                pc.OwnerInfo.LastName = "Owner";
                pc.OwnerInfo.Email = "cal@invite.test";
            });

            // Calculation owner tokens are served by the same invitation endpoint as request
            // tokens, and the response reports the owner's full name.
            var calculationInvitation = await _factory.CreateClient().GetJson($"/api/auth/invitations/{calculation.OwnerInfo.Token}");
            (await _factory.CreateClient().PostJson("/api/auth/complete-registration", new { token = quoteToken, password = "Quin#2026", title = "Buyer", address = Portal.Address })).EnsureSuccessStatusCode();
            (await _factory.CreateClient().PostJson("/api/auth/complete-registration", new { token = calculation.OwnerInfo.Token, password = "Cal#20266", title = "Owner", address = Portal.Address })).EnsureSuccessStatusCode();

            Assert.Equal("Cal Owner", calculationInvitation.GetProperty("fullName").GetString());
            var quin = await _factory.SignedInClient("quin@invite.test", "Quin#2026");
            // After registering, the quote's requester sees exactly that one quote.
            Assert.Equal(quoteId, (await quin.GetJson("/api/product-quotes")).EnumerateArray().Single().GetProperty("id").GetGuid());
            // The test checks the calculation owner link in the database rather than over HTTP: it
            // reads ProjectCalculationUser in its own scope and expects it to be joined to the new
            // user.
            using (var scope = _factory.Services.CreateScope())
            {
                var owner = await scope.ServiceProvider.GetRequiredService<ObroLinDbContext>().Set<ProjectCalculationUser>().FindAsync(calculation.OwnerInfo.Id);
                Assert.Equal("cal@invite.test", owner.User.Email);
            }
        }

        [Fact]
        public async Task EmailIsConfirmedWithTheIssuedTokenOnly()
        {
            var admin = await _factory.SignedInClient();
            var id = await Portal.CreateUser(admin, "confirm@account.test", await Portal.CreateCompany(admin, "Confirm Co", "Client"));
            string token;
            using (var scope = _factory.Services.CreateScope())
            {
                var userManager = scope.ServiceProvider.GetRequiredService<UserManager<User>>();
                token = await userManager.GenerateEmailConfirmationTokenAsync(await userManager.FindByIdAsync(id.ToString()));
            }

            var wrong = await _factory.CreateClient().PostJson("/api/auth/confirm-email", new { id, token = "not-a-token" });
            var confirmed = await _factory.CreateClient().PostJson("/api/auth/confirm-email", new { id, token });

            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Equal(HttpStatusCode.OK, confirmed.StatusCode);
            using (var scope = _factory.Services.CreateScope())
            {
                var user = await scope.ServiceProvider.GetRequiredService<UserManager<User>>().FindByIdAsync(id.ToString());
                Assert.True(user.EmailConfirmed);
            }
        }

        [Fact]
        public async Task ForgotPasswordMailsAResetLinkToKnownAccountsOnly()
        {
            var admin = await _factory.SignedInClient();
            await Portal.CreateUser(admin, "forgot@account.test", await Portal.CreateCompany(admin, "Forgot Co", "Client"));
            var anonymous = _factory.CreateClient();

            var sent = await anonymous.PostAsync("/api/auth/forgot-password/forgot@account.test", null);
            var unknown = await anonymous.PostAsync("/api/auth/forgot-password/nobody@account.test", null);

            Assert.Equal(HttpStatusCode.OK, sent.StatusCode);
            var mail = await _factory.WaitForMail("forgot@account.test", "ObroLin Password Reset");
            // The reset link carries the e-mail URL-encoded, with '@' written as %40, followed by
            // the reset code.
            Assert.Contains("auth/reset-password?email=forgot%40account.test&code=", mail);
            // Unknown addresses get 400 with a message rather than a silent success.
            Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
            Assert.Contains("Email doesn't match an existing account.", await unknown.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task UsersAreAddedUpdatedSearchedAndSwitchedOff()
        {
            var admin = await _factory.SignedInClient();
            var affiliate = await Portal.CreateCompany(admin, "Users Affiliate", "Affiliate");
            var id = await Portal.CreateUser(admin, "editor@users.test", affiliate, "Editor#2026");
            Assert.Equal("12 Main St", (await Portal.FindUser(admin, "editor@users.test")).GetProperty("address").GetProperty("address1").GetString());

            var duplicate = await admin.PostJson("/api/users", new { firstName = "D", lastName = "D", email = "editor@users.test", password = "Editor#2026", companyId = affiliate, address = Portal.Address });
            // The update turns the user into a company admin with the editor role, and the roles
            // check below expects company-admin among her roles.
            var updated = await admin.PutJson("/api/users", new { id, firstName = "Eda", lastName = "Editor", email = "editor@users.test", companyId = affiliate, isEnabled = true, isCompanyAdmin = true, otherRoles = new[] { "detail-library-editor" }, address = Portal.Address });
            (await admin.PostAsync($"/api/users/{id}/deactivate", null)).EnsureSuccessStatusCode();
            // A deactivated account gets 401 from Login before any password check.
            var disabledLogin = await _factory.CreateClient().PostJson("/api/auth/login", new { email = "editor@users.test", password = "Editor#2026" });
            (await admin.PostAsync($"/api/users/{id}/activate", null)).EnsureSuccessStatusCode();
            var unknownActivated = await admin.PostAsync($"/api/users/{Guid.NewGuid()}/activate", null);

            Assert.Equal(HttpStatusCode.BadRequest, duplicate.StatusCode);
            Assert.Contains("Email is already in use for another account.", await duplicate.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, disabledLogin.StatusCode);
            Assert.Contains("Id doesn't match an existing account.", await unknownActivated.Content.ReadAsStringAsync());
            var editors = await admin.GetJson("/api/users?role=detail-library-editor");
            var editor = editors.EnumerateArray().Single(u => u.GetProperty("id").GetGuid() == id);
            Assert.Equal("Eda", editor.GetProperty("firstName").GetString());
            Assert.Equal("12 Main St", editor.GetProperty("address").GetProperty("address1").GetString());
            Assert.Contains("company-admin", editor.GetProperty("roles").EnumerateArray().Select(r => r.GetString()));
            var byCompany = await admin.GetJson($"/api/users?companyId={affiliate}&companyType=Affiliate");
            Assert.Equal(id, byCompany.EnumerateArray().Single().GetProperty("id").GetGuid());
            // fieldName=Email with value %40 searches e-mails for '@', which the single user of
            // this company matches.
            Assert.Equal(id, (await admin.GetJson($"/api/users?companyId={affiliate}&fieldName=Email&value=%40")).EnumerateArray().Single().GetProperty("id").GetGuid());
            // A lowercase search value matches the user's capitalized first name, so the mini
            // search is expected to ignore case.
            var mini = await admin.GetJson("/api/users/mini?value=eda");
            Assert.Equal("Eda Editor", mini.EnumerateArray().Single().GetProperty("fullName").GetString());
            Assert.Contains((await admin.GetJson("/api/users/mini")).EnumerateArray(), u => u.GetProperty("fullName").GetString() == "Eda Editor");
            Assert.Contains((await admin.GetJson("/api/users/mini?role=partner")).EnumerateArray(), u => u.GetProperty("fullName").GetString() == "Eda Editor");
            (await admin.PutJson("/api/users", new { id, firstName = "Eda", lastName = "Editor", email = "editor@users.test", isAdmin = true, isEnabled = true, otherRoles = new string[0], address = Portal.Address })).EnsureSuccessStatusCode();
            // The update just before this check sends isAdmin without a companyId, and afterwards
            // the affiliate filter is expected to return no users. The user can still sign in
            // after that.
            Assert.Empty((await admin.GetJson($"/api/users?companyId={affiliate}&companyType=Affiliate")).EnumerateArray());
            await _factory.SignedInClient("editor@users.test", "Editor#2026");
        }

        [Fact]
        public async Task CompanyAdminSeesOnlyTheirCompanyAndAddsUsersToIt()
        {
            var admin = await _factory.SignedInClient();
            var company = await Portal.CreateCompany(admin, "Own Company", "Client");
            await Portal.CreateCompany(admin, "Other Company", "Client");
            var id = await Portal.CreateUser(admin, "boss@own.test", company, "Boss#2026");
            (await admin.PutJson("/api/users", new { id, firstName = "Bo", lastName = "Boss", email = "boss@own.test", companyId = company, isEnabled = true, isCompanyAdmin = true, otherRoles = new string[0], address = Portal.Address })).EnsureSuccessStatusCode();
            var boss = await _factory.SignedInClient("boss@own.test", "Boss#2026");

            (await boss.PostJson("/api/users", new { firstName = "New", lastName = "Hire", email = "hire@own.test", password = "Hire#2026", companyId = Guid.NewGuid(), isEnabled = true, address = Portal.Address })).EnsureSuccessStatusCode();

            var users = await boss.GetJson("/api/users");
            // Only the company admin and the new hire are listed, ordered by e-mail for a stable
            // comparison, so no users from other companies show.
            Assert.Equal(new[] { "boss@own.test", "hire@own.test" }, users.EnumerateArray().Select(u => u.GetProperty("email").GetString()).OrderBy(e => e));
            Assert.All(users.EnumerateArray(), u => Assert.Equal(company, u.GetProperty("company").GetProperty("id").GetGuid()));
        }
    }
}
