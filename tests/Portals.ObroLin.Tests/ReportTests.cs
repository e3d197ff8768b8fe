/*
 * End-to-end checks of the analytics report lists through the shared test host. File reports are
 * stored with a path under the web root, and work-in-progress reports are stored from pasted
 * iframe code. Both lists come back newest first, and deleting a file report also removes its file
 * from disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class ReportTests
    {
        private readonly PortalFactory _factory;

        public ReportTests(PortalFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task ReportsAreListedNewestFirstAndDeletedWithTheirFile()
        {
            var admin = await _factory.SignedInClient();
            // The folder is made under the current directory's wwwroot, where the delete step
            // below expects reports/q3.pdf to resolve.
            var folder = Directory.CreateDirectory(Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "reports")).FullName;
            File.WriteAllText(Path.Combine(folder, "q3.pdf"), "q3");
            (await admin.PostJson("/api/analytics/reports", new { name = "Q3 report", file = new { name = "q3.pdf", physicalPath = "reports/q3.pdf" } })).EnsureSuccessStatusCode();
            (await admin.PostJson("/api/analytics/reports", new { name = "Q4 report", file = new { name = "q4.pdf", physicalPath = "reports/q4.pdf" } })).EnsureSuccessStatusCode();

            // Only q3.pdf exists on disk, yet the post for Q4 still succeeds, so creation does not
            // check for the file; an empty name is rejected with 400.
            var unnamed = await admin.PostJson("/api/analytics/reports", new { name = "", file = new { name = "x.pdf", physicalPath = "reports/x.pdf" } });
            var reports = (await admin.GetJson("/api/analytics/reports")).EnumerateArray().ToList();

            Assert.Equal(HttpStatusCode.BadRequest, unnamed.StatusCode);
            // Filtering to names that start with Q drops reports left by other tests in the shared
            // database; Q4 was posted last, so it comes first.
            Assert.Equal(new[] { "Q4 report", "Q3 report" }, reports.Select(r => r.GetProperty("name").GetString()).Where(n => n.StartsWith("Q")));
            var q3 = reports.Single(r => r.GetProperty("name").GetString() == "Q3 report");

            (await admin.DeleteAsync($"/api/analytics/reports/{q3.GetProperty("id").GetGuid()}")).EnsureSuccessStatusCode();

            // Deleting the record also removed its file from disk.
            Assert.False(File.Exists(Path.Combine(folder, "q3.pdf")));
            Assert.DoesNotContain((await admin.GetJson("/api/analytics/reports")).EnumerateArray(), r => r.GetProperty("name").GetString() == "Q3 report");
        }

        [Fact]
        public async Task WorkInProgressReportsKeepTheirSourceAndGetASize()
        {
            var admin = await _factory.SignedInClient();

            (await admin.PostJson("/api/analytics/wip-reports", new { iframeCode = "<iframe src=\"https://bi.example/r/1\"></iframe>" })).EnsureSuccessStatusCode();
            (await admin.PostJson("/api/analytics/wip-reports", new { iframeCode = "<iframe src=\"https://bi.example/r/2\" width=\"640\"></iframe>" })).EnsureSuccessStatusCode();
            // An iframe wrapped in a div is rejected, and the message is checked below.
            var wrapped = await admin.PostJson("/api/analytics/wip-reports", new { iframeCode = "<div><iframe src=\"https://bi.example/r/3\"></iframe></div>" });

            var reports = (await admin.GetJson("/api/analytics/wip-reports")).EnumerateArray().ToList();
            var first = reports.Single(r => r.GetProperty("src").GetString() == "https://bi.example/r/1");
            var second = reports.Single(r => r.GetProperty("src").GetString() == "https://bi.example/r/2");
            // An iframe with no size gets width 1024 and height 768 added after src.
            Assert.Equal("<iframe src=\"https://bi.example/r/1\" width=\"1024\" height=\"768\"></iframe>", first.GetProperty("iframeCode").GetString());
            // A given width is kept, and only the missing height of 768 is added.
            Assert.Contains("width=\"640\" height=\"768\"", second.GetProperty("iframeCode").GetString());
            // The report posted later comes earlier in the list.
            Assert.True(reports.IndexOf(second) < reports.IndexOf(first));
            Assert.Contains("Code doesn't hold an iframe.", await wrapped.Content.ReadAsStringAsync());

            (await admin.DeleteAsync($"/api/analytics/wip-reports/{first.GetProperty("id").GetGuid()}")).EnsureSuccessStatusCode();

            Assert.DoesNotContain((await admin.GetJson("/api/analytics/wip-reports")).EnumerateArray(), r => r.GetProperty("src").GetString() == "https://bi.example/r/1");
        }
    }
}
