/*
 * End-to-end checks of the product quote flow against the shared test host: anonymous and
 * signed-in submission, admin respecification and status changes, and the emails these trigger.
 * Each test seeds its own products directly in the database. Each also uses email addresses of its
 * own, because quotes are found in the shared listing by email. Mails are confirmed by polling the
 * factory's pickup folder.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Products;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class ProductQuoteTests
    {
        private readonly PortalFactory _factory;

        public ProductQuoteTests(PortalFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Stores a fresh category and two products on each call, so every test gets its own ids
        /// even though the names repeat; the trim has nulls where the panel has numbers.
        /// </summary>
        private async Task<(Product Panel, Product Trim)> StoreProducts()
        {
            var category = new ProductCategory("Quote Category", null);
            var panel = new Product("Quote panel", "QP-1", 4, 8, new[] { category });
            var trim = new Product("Quote trim", "QT-1", null, null, new[] { category });
            await Portal.Store(_factory, category, panel, trim);
            return (panel, trim);
        }

        /// <summary>
        /// Uses Single on the email, so each test must use an email that no other test posts.
        /// </summary>
        private static JsonElement Quote(JsonElement quotes, string email)
        {
            return quotes.EnumerateArray().Single(q => q.GetProperty("email").GetString() == email);
        }

        [Fact]
        public async Task QuoteIsRequestedRespecifiedAndQuotedWithEmails()
        {
            var (panel, trim) = await StoreProducts();
            var admin = await _factory.SignedInClient();
            var leadCompany = await Portal.CreateCompany(admin, "Quote Lead Co", "Affiliate");
            // The user is created plain and then updated to admin with the product-lead-manager
            // role; the last assertion expects that role to bring a mail about the new quote.
            var lead = await Portal.CreateUser(admin, "lead@quote.test", leadCompany);
            (await admin.PutJson("/api/users", new { id = lead, firstName = "First", lastName = "lead", email = "lead@quote.test", companyId = leadCompany, isEnabled = true, isAdmin = true, otherRoles = new[] { "product-lead-manager" }, address = Portal.Address })).EnsureSuccessStatusCode();

            // Posted from a fresh unauthenticated client, so the quote carries its own contact and
            // address fields and lists only the panel.
            var created = await _factory.CreateClient().PostJson("/api/product-quotes", new
            {
                firstName = "Dee", lastName = "Ray", email = "dee@quote.test", companyName = "Ray Homes", projectName = "Lakeside", zipCode = "60601", stateId = 14, cityName = "Chicago",
                productSpecifications = new[] { new { productId = panel.Id, quantity = 40 } }
            });

            Assert.Equal(HttpStatusCode.OK, created.StatusCode);
            // Waits for the admin notice that names the requester, which shows that the anonymous
            // post triggered mail.
            await _factory.WaitForMail("admin@obrolin.local", "New Product Quote Request", "Dee Ray");
            var id = Quote(await admin.GetJson("/api/product-quotes"), "dee@quote.test").GetProperty("id").GetGuid();

            (await admin.PutJson("/api/product-quotes", new { id, productSpecifications = new[] { new { productId = trim.Id, quantity = 12 } } })).EnsureSuccessStatusCode();
            (await admin.PutJson("/api/product-quotes/status", new { id, status = "Quoted", quoteAmount = 9800 })).EnsureSuccessStatusCode();

            // The earlier PUT replaced the panel line with twelve trims, and the status call set
            // Quoted with 9800; both changes are read back here.
            var quote = Quote(await admin.GetJson("/api/product-quotes"), "dee@quote.test");
            // Single confirms that the respecification replaced the list instead of adding to it.
            var specification = quote.GetProperty("productSpecifications").EnumerateArray().Single();
            Assert.Equal("QT-1", specification.GetProperty("product").GetProperty("partNumber").GetString());
            Assert.Equal(12, specification.GetProperty("quantity").GetInt32());
            Assert.Equal("Quoted", quote.GetProperty("status").GetString());
            Assert.Equal(9800m, quote.GetProperty("quoteAmount").GetDecimal());
            // Quoting is expected to send the requester a mail that holds a complete-registration
            // link.
            await _factory.WaitForMail("dee@quote.test", "Product Quote Request Accepted", "auth/complete-registration/");
            // Exactly one mail in the whole pickup folder may go to the lead and name the
            // requester; a second copy fails the test.
            Assert.Single(Directory.GetFiles(_factory.MailDirectory).Select(File.ReadAllText), m => m.Contains("<lead@quote.test>") && m.Contains("Dee Ray"));
        }

        [Fact]
        public async Task StatusNeedsAnAmountAndNeverGoesBackToSubmitted()
        {
            var (panel, _) = await StoreProducts();
            var admin = await _factory.SignedInClient();
            (await admin.PostJson("/api/product-quotes", new { email = "status@quote.test", companyName = "S", stateId = 14, productSpecifications = new[] { new { productId = panel.Id, quantity = 1 } } })).EnsureSuccessStatusCode();
            var id = Quote(await admin.GetJson("/api/product-quotes"), "status@quote.test").GetProperty("id").GetGuid();

            // A Quoted status with amount 0 and a move back to Submitted are sent first; only
            // their response text is checked below, not their status codes.
            var noAmount = await admin.PutJson("/api/product-quotes/status", new { id, status = "Quoted", quoteAmount = 0 });
            var submitted = await admin.PutJson("/api/product-quotes/status", new { id, status = "Submitted", quoteAmount = 5 });
            (await admin.PutJson("/api/product-quotes/status", new { id, status = "UnderReview", quoteAmount = 5 })).EnsureSuccessStatusCode();

            Assert.Contains("Invalid quote amount", await noAmount.Content.ReadAsStringAsync());
            Assert.Contains("Cannot manually update status to Submitted", await submitted.Content.ReadAsStringAsync());
            // UnderReview with amount 5 was the only accepted change, and the final read shows it
            // stuck despite the two rejected calls.
            Assert.Equal("UnderReview", Quote(await admin.GetJson("/api/product-quotes"), "status@quote.test").GetProperty("status").GetString());
        }

        [Fact]
        public async Task SignedInCustomerQuotesForThemselvesAndSeesOnlyTheirOwn()
        {
            var (panel, _) = await StoreProducts();
            var admin = await _factory.SignedInClient();
            var company = await Portal.CreateCompany(admin, "Quoting Customer Co", "Client");
            await Portal.CreateUser(admin, "customer@quote.test", company, "Customer#2026");
            await Portal.CreateUser(admin, "other@quote.test", company, "Other#2026");
            // Signed in as the customer, the post leaves out name, email and company, and the
            // assertions below expect the quote to be tied to this user.
            var customer = await _factory.SignedInClient("customer@quote.test", "Customer#2026");

            (await customer.PostJson("/api/product-quotes", new { projectName = "Mine", stateId = 14, productSpecifications = new[] { new { productId = panel.Id, quantity = 3 } } })).EnsureSuccessStatusCode();

            // Single means the customer sees only this one quote, although the listing in the
            // shared database holds others.
            var own = (await customer.GetJson("/api/product-quotes")).EnumerateArray().Single();
            Assert.Equal("Mine", own.GetProperty("projectName").GetString());
            Assert.Equal("customer@quote.test", own.GetProperty("user").GetProperty("email").GetString());
            // A second user of the same company sees nothing, so visibility follows the submitting
            // user, not the company.
            Assert.Empty((await (await _factory.SignedInClient("other@quote.test", "Other#2026")).GetJson("/api/product-quotes")).EnumerateArray());
        }
    }
}
