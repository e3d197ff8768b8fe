/*
 * Checks the dashboard chart and stats endpoints against rows whose creation times are backdated.
 * The class uses its own PortalFactory fixture rather than the shared collection, so its counts
 * include only rows this class creates. The first stats call expects zero quotes for that reason.
 * Amount picks one bucket by exact date. WeekStart and MonthStart rebuild the bucket keys the
 * server is expected to use.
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
    public class DashboardTests : IClassFixture<PortalFactory>
    {
        private readonly PortalFactory _factory;

        public DashboardTests(PortalFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Single throws if no bucket or more than one bucket has that date, so a missing
        /// zero-filled bucket fails the test.
        /// </summary>
        private static int Amount(JsonElement pairs, DateTime date)
        {
            return pairs.EnumerateArray().Single(p => p.GetProperty("date").GetDateTime() == date).GetProperty("amount").GetInt32();
        }

        /// <summary>
        /// Sunday is DayOfWeek 0, so a Thursday (4) maps four days back.
        /// </summary>
        private static DateTime WeekStart(DateTime date) => date.Date.AddDays(-(int)date.DayOfWeek);

        private static DateTime MonthStart(DateTime date) => new DateTime(date.Year, date.Month, 1);

        [Fact]
        public async Task ChartCountsProjectsPerDayWeekAndMonthWithZerosBetween()
        {
            var admin = await _factory.SignedInClient();
            var today = DateTime.Today;
            // One project today, two two days ago and one forty days ago; the index of each date
            // matches the "Chart n" project name.
            var created = new[] { today, today.AddDays(-2), today.AddDays(-2), today.AddDays(-40) };
            for (var i = 0; i < created.Length; i++)
            {
                (await admin.PostJson("/api/projects", new { email = $"chart{i}@dashboard.test", projectName = $"Chart {i}" })).EnsureSuccessStatusCode();
            }
            foreach (var project in (await admin.GetJson("/api/projects")).EnumerateArray())
            {
                // Parses n from "Chart n"; a project with any other name in this factory would
                // make the parse fail.
                var index = int.Parse(project.GetProperty("projectName").GetString().Split(' ')[1]);
                // Hour 10 keeps the time inside the same calendar day.
                await Portal.Backdate(_factory, "Project", project.GetProperty("id").GetGuid(), created[index].AddHours(10));
            }

            var chart = await admin.GetJson("/api/analytics/charts/projects");

            var daily = chart.GetProperty("daily");
            // Thirty daily buckets with zeros between them; the sum is 3 because the 40-day-old
            // project falls outside that window.
            Assert.Equal(30, daily.GetArrayLength());
            Assert.Equal(1, Amount(daily, today));
            Assert.Equal(2, Amount(daily, today.AddDays(-2)));
            Assert.Equal(0, Amount(daily, today.AddDays(-1)));
            Assert.Equal(3, daily.EnumerateArray().Sum(p => p.GetProperty("amount").GetInt32()));
            var weekly = chart.GetProperty("weekly");
            Assert.Equal(20, weekly.GetArrayLength());
            // The expected count is computed because today minus two days may fall in the previous
            // week. On a Tuesday all three recent projects share the week; on a Monday only one
            // does.
            Assert.Equal(created.Count(d => WeekStart(d) == WeekStart(today)), Amount(weekly, WeekStart(today)));
            // The 40-day-old project is alone in its week.
            Assert.Equal(1, Amount(weekly, WeekStart(today.AddDays(-40))));
            var monthly = chart.GetProperty("monthly");
            Assert.Equal(12, monthly.GetArrayLength());
            Assert.Equal(created.Count(d => MonthStart(d) == MonthStart(today)), Amount(monthly, MonthStart(today)));
            // All four projects fall within the twelve monthly buckets.
            Assert.Equal(4, monthly.EnumerateArray().Sum(p => p.GetProperty("amount").GetInt32()));
        }

        [Fact]
        public async Task OverallStatsGiveTodayAllTimeAndTheBestDay()
        {
            var admin = await _factory.SignedInClient();
            // Zero before any inserts relies on this class's separate fixture.
            Assert.Equal(0, (await admin.GetJson("/api/analytics/stats/product-quotes")).GetProperty("allTime").GetInt32());
            for (var i = 0; i < 3; i++)
            {
                (await admin.PostJson("/api/product-quotes", new { email = $"stats{i}@dashboard.test", stateId = 14, productSpecifications = new object[0] })).EnsureSuccessStatusCode();
            }
            var bestDay = DateTime.Today.AddDays(-3);
            // Backdating two of the three quotes leaves one for today; the three quotes differ
            // only by email, so the listing order does not matter.
            foreach (var quote in (await admin.GetJson("/api/product-quotes")).EnumerateArray().Take(2))
            {
                await Portal.Backdate(_factory, "ProductQuote", quote.GetProperty("id").GetGuid(), bestDay.AddHours(9));
            }

            var stats = await admin.GetJson("/api/analytics/stats/product-quotes");

            Assert.Equal(1, stats.GetProperty("today").GetInt32());
            Assert.Equal(3, stats.GetProperty("allTime").GetInt32());
            // The best day is the one with the most quotes, here 2 on bestDay against 1 today.
            Assert.Equal(bestDay, stats.GetProperty("bestEver").GetProperty("date").GetDateTime());
            Assert.Equal(2, stats.GetProperty("bestEver").GetProperty("amount").GetInt32());
        }

        [Fact]
        public async Task ProposalValueChartSumsTheFeesOfTheLastTwelveMonths()
        {
            var admin = await _factory.SignedInClient();
            var thisMonth = MonthStart(DateTime.Today);
            // The fee dated thirteen months back is outside the twelve-month window, so the sum is
            // 5000 + 2500.75 + 7000 without 9999.
            var fees = new[] { (thisMonth, 5000m), (thisMonth, 2500.75m), (thisMonth.AddMonths(-3), 7000m), (thisMonth.AddMonths(-13), 9999m) };
            foreach (var (month, fee) in fees)
            {
                var proposal = EngineeringProposal.ForNewUser("V", "Alue", "value@dashboard.test", "V Co", "Value", null, null, null, new PanelSpecification[0], month, null, null, null, fee, new TelroriaFile[0], null);
                await Portal.Store(_factory, proposal);
                // Noon on the first of the month keeps the row in that month's bucket.
                await Portal.Backdate(_factory, "EngineeringProposal", proposal.Id, month.AddHours(12));
            }

            var chart = await admin.GetJson("/api/analytics/charts/engineering-proposals-value");

            Assert.Equal(12, chart.GetArrayLength());
            // GetInt32 throws on a non-integer JSON number, so the 7500 bucket must come back
            // without the .75.
            Assert.Equal(7500, Amount(chart, thisMonth));
            Assert.Equal(7000, Amount(chart, thisMonth.AddMonths(-3)));
            // A month with no proposals still has a bucket, holding 0.
            Assert.Equal(0, Amount(chart, thisMonth.AddMonths(-1)));
            Assert.Equal(14500, chart.EnumerateArray().Sum(p => p.GetProperty("amount").GetInt32()));
        }
    }
}
