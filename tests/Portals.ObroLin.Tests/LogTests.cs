/*
 * Checks the change-history and log endpoints. Entries may be written after the request that
 * causes them returns, so WaitFor polls through PortalFactory.Eventually until enough matching
 * entries appear. Its failure message is "The entries did not arrive". One test reads history
 * inside a time window around a company edit. The other finds the log line written when a password
 * reset email is sent.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class LogTests
    {
        private readonly PortalFactory _factory;

        public LogTests(PortalFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Each probe reads the list again and yields null while fewer than count entries match;
        /// once enough match it yields them all, which may be more than count.
        /// </summary>
        private static Task<JsonElement[]> WaitFor(Func<Task<JsonElement>> read, Func<JsonElement, bool> match, int count)
        {
            return PortalFactory.Eventually(async () =>
            {
                var found = (await read()).EnumerateArray().Where(match).ToArray();
                return found.Length >= count ? found : null;
            }, "The entries did not arrive");
        }

        [Fact]
        public async Task AddedAndEditedCompanyShowsInTheChangeHistoryOfItsTime()
        {
            var admin = await _factory.SignedInClient();
            var id = await Portal.CreateCompany(admin, "History Co", "Client");
            (await admin.PutJson("/api/companies", new { id, name = "History Co Renamed", companyType = "Client" })).EnsureSuccessStatusCode();
            var now = DateTime.Now;
            // A window of five minutes each side of now, in the sortable "s" format, e.g.
            // 2000-01-01T12:00:00.
            var range = $"start={now.AddMinutes(-5):s}&end={now.AddMinutes(5):s}";

            // The create and the rename each leave one entry for the company's row.
            var changes = await WaitFor(() => admin.GetJson($"/api/history?{range}"), h => h.GetProperty("rowId").GetString() == id.ToString(), 2);

            // Sorting puts Added before Modified whatever order the entries come back in.
            Assert.Equal(new[] { "Added", "Modified" }, changes.Select(h => h.GetProperty("kind").GetString()).OrderBy(k => k));
            Assert.All(changes, h => Assert.Equal("Company", h.GetProperty("entityName").GetString()));
            Assert.Contains("History Co Renamed", changes.Single(h => h.GetProperty("kind").GetString() == "Modified").GetProperty("changed").GetString());
            // History does not list changes to its own log and history tables.
            Assert.DoesNotContain((await admin.GetJson($"/api/history?{range}")).EnumerateArray(), h => h.GetProperty("entityName").GetString() is "LogEntry" or "AutoHistoryEntry");
            var states = (await admin.GetJson($"/api/history?{range}")).EnumerateArray().Where(h => h.GetProperty("entityName").GetString() == "State").ToList();
            Assert.NotEmpty(states);
            // Each State entry's changed JSON holds its own row id under "Id".
            Assert.All(states, h => Assert.Contains($"\"Id\":\"{h.GetProperty("rowId").GetString()}\"", h.GetProperty("changed").GetString()));
            // A one-day window a month back holds no entries.
            var past = $"start={now.AddDays(-30):s}&end={now.AddDays(-29):s}";
            Assert.Empty((await admin.GetJson($"/api/history?{past}")).EnumerateArray());
        }

        [Fact]
        public async Task WhatThePortalLogsIsListedForTheLastDay()
        {
            var admin = await _factory.SignedInClient();
            await Portal.CreateUser(admin, "logged@logs.test", await Portal.CreateCompany(admin, "Logs Co", "Client"));
            (await _factory.CreateClient().PostAsync("/api/auth/forgot-password/logged@logs.test", null)).EnsureSuccessStatusCode();

            var sent = await WaitFor(() => admin.GetJson("/api/logs"), l => l.GetProperty("message").GetString().Contains("logged@logs.test"), 1);

            Assert.Equal("Information", sent[0].GetProperty("level").GetString());
            // The entry is logged at Information level under the email job manager's category.
            Assert.Equal("Portals.ObroLin.Web.EmailJobManager", sent[0].GetProperty("category").GetString());
            // The list also contains the host's startup output.
            Assert.Contains((await admin.GetJson("/api/logs")).EnumerateArray(), l => l.GetProperty("message").GetString().StartsWith("Now listening on") || l.GetProperty("category").GetString() == "Microsoft.Hosting.Lifetime");
        }
    }
}
