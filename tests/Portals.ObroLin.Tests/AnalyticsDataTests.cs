/*
 * Checks that the analytics data endpoints return created rows grouped under day, week and month
 * start dates, and which age windows each grouping keeps. The test creates projects through the
 * API and backdates two of them. It also stores a proposal, a calculation and a product quote
 * dated today. It then looks for each row by name inside the "list" of the group whose "startDate"
 * matches. Holds searches one grouping, and HoldsAnywhere searches all three.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Core.EngineeringProposals;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class AnalyticsDataTests
    {
        private readonly PortalFactory _factory;

        public AnalyticsDataTests(PortalFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// True when some group starts exactly at start and one of its list items has property
        /// equal to value; a row in the right group under a different start date does not count.
        /// </summary>
        private static bool Holds(JsonElement groups, DateTime start, string property, string value)
        {
            return groups.EnumerateArray().Any(g => g.GetProperty("startDate").GetDateTime() == start
                && g.GetProperty("list").EnumerateArray().Any(item => item.GetProperty(property).GetString() == value));
        }

        /// <summary>
        /// Scans every group of the daily, weekly and monthly arrays without checking start dates,
        /// so it proves a row is absent from all three.
        /// </summary>
        private static bool HoldsAnywhere(JsonElement spread, string property, string value)
        {
            return new[] { "daily", "weekly", "monthly" }.Any(period => spread.GetProperty(period).EnumerateArray()
                .Any(g => g.GetProperty("list").EnumerateArray().Any(item => item.GetProperty(property).GetString() == value)));
        }

        [Fact]
        public async Task RowsAreGroupedByDayWeekAndMonthOfCreation()
        {
            var admin = await _factory.SignedInClient();
            foreach (var name in new[] { "Spread Today", "Spread Earlier", "Spread Last Year" })
            {
                (await admin.PostJson("/api/projects", new { email = name.Replace(" ", ".") + "@spread.test", projectName = name })).EnsureSuccessStatusCode();
            }
            var projects = (await admin.GetJson("/api/projects")).EnumerateArray().ToList();
            // Forty-five days back at 09:00; the time of day means the groups must be keyed by
            // date, so later asserts use earlier.Date.
            var earlier = DateTime.Today.AddDays(-45).AddHours(9);
            await Portal.Backdate(_factory, "Project", projects.Single(p => p.GetProperty("projectName").GetString() == "Spread Earlier").GetProperty("id").GetGuid(), earlier);
            await Portal.Backdate(_factory, "Project", projects.Single(p => p.GetProperty("projectName").GetString() == "Spread Last Year").GetProperty("id").GetGuid(), DateTime.Today.AddDays(-400));
            var proposal = EngineeringProposal.ForNewUser("Ed", "Spread", "ed@spread.test", "Ed Co", "Spread Proposal", null, null, null, new PanelSpecification[0], DateTime.Today, null, null, null, 1000, new TelroriaFile[0], null);
            await Portal.Store(_factory, proposal);
            await Portal.StoreCalculation(_factory, "Spread Calculation");
            (await admin.PostJson("/api/product-quotes", new { email = "quote@spread.test", projectName = "Spread Quote", stateId = 14, productSpecifications = new object[0] })).EnsureSuccessStatusCode();

            // Read after every insert and backdate above, so the response reflects the backdated
            // creation times.
            var spread = await admin.GetJson("/api/analytics/data/projects");

            var today = DateTime.Today;
            Assert.True(Holds(spread.GetProperty("daily"), today, "projectName", "Spread Today"));
            // Weeks start on Sunday because DayOfWeek counts Sunday as 0; a Wednesday (3) steps
            // back three days.
            Assert.True(Holds(spread.GetProperty("weekly"), today.AddDays(-(int)today.DayOfWeek), "projectName", "Spread Today"));
            Assert.True(Holds(spread.GetProperty("monthly"), new DateTime(today.Year, today.Month, 1), "projectName", "Spread Today"));
            // A 45-day-old row is expected to be missing from the daily grouping yet present in
            // the weekly and monthly ones, so the daily window is shorter than the other two.
            Assert.False(Holds(spread.GetProperty("daily"), earlier.Date, "projectName", "Spread Earlier"));
            Assert.True(Holds(spread.GetProperty("weekly"), earlier.Date.AddDays(-(int)earlier.DayOfWeek), "projectName", "Spread Earlier"));
            Assert.True(Holds(spread.GetProperty("monthly"), new DateTime(earlier.Year, earlier.Month, 1), "projectName", "Spread Earlier"));
            // At 400 days old the row is expected in none of the three groupings.
            Assert.False(HoldsAnywhere(spread, "projectName", "Spread Last Year"));
            // The other entity endpoints return the same daily shape, each keyed by its own
            // "projectName".
            Assert.True(Holds((await admin.GetJson("/api/analytics/data/engineering-proposals")).GetProperty("daily"), today, "projectName", "Spread Proposal"));
            Assert.True(Holds((await admin.GetJson("/api/analytics/data/product-quotes")).GetProperty("daily"), today, "projectName", "Spread Quote"));
            Assert.True(Holds((await admin.GetJson("/api/analytics/data/project-calculations")).GetProperty("daily"), today, "projectName", "Spread Calculation"));
        }
    }
}
