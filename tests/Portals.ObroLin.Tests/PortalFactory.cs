/*
 * Hosts the web app in memory for tests and points its database file, mail pickup folder and drive
 * root at a temporary folder owned by the factory instance. One factory is shared by every test
 * class in the portal collection, so data and mail files build up across tests. Mail is checked by
 * polling the pickup folder for files. The JSON helpers share one serializer setup that writes
 * enums as strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Portals.ObroLin.Tests
{
    public class PortalFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// Web defaults give camelCase names and case-insensitive reads; the enum converter makes
        /// statuses travel as names such as Quoted.
        /// </summary>
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };

        /// <summary>
        /// Created once, when the factory is constructed; every path below is built under it.
        /// </summary>
        public string Root { get; } = Directory.CreateTempSubdirectory("obrolin-").FullName;

        public string MailDirectory => Path.Combine(Root, "mail");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // Forces the Production environment; the settings below then replace the connection
            // string, pickup folder and drive base for the test host.
            builder.UseEnvironment("Production");
            builder.UseSetting("ConnectionStrings:Portal", $"Data Source={Path.Combine(Root, "portal.db")}");
            builder.UseSetting("Email:PickupDirectory", MailDirectory);
            builder.UseSetting("GoogleDrive:BaseUri", Path.Combine(Root, "drive"));
        }

        public async Task<HttpClient> SignedInClient(string email = "admin@obrolin.local", string password = "Admin#2026")
        {
            // The client keeps the login cookie from the response, so later calls on it run as
            // this user.
            var client = CreateClient();
            var response = await client.PostAsJsonAsync("/api/auth/login", new { email, password });
            response.EnsureSuccessStatusCode();
            return client;
        }

        public static async Task<T> Eventually<T>(Func<Task<T>> probe, string failure) where T : class
        {
            // Polls up to 100 times with a 100 ms pause, roughly ten seconds plus probe time, and
            // returns the first non-null result.
            for (var attempt = 0; attempt < 100; attempt++)
            {
                var found = await probe();
                if (found != null)
                {
                    return found;
                }
                await Task.Delay(100);
            }
            // Throwing the xUnit exception type makes a timeout show as an ordinary test failure
            // carrying the given message.
            throw new Xunit.Sdk.XunitException(failure);
        }

        public Task<string> WaitForMail(string recipient, string subject, string containing = "")
        {
            // Each poll rereads every file in the folder. A mail matches when it holds the
            // recipient in angle brackets, the exact Subject header text and the extra text. The
            // default empty text matches any mail, and a missing folder counts as not found yet.
            return Eventually(() => Task.FromResult(Directory.Exists(MailDirectory)
                ? Directory.GetFiles(MailDirectory).Select(File.ReadAllText).FirstOrDefault(m => m.Contains($"<{recipient}>") && m.Contains($"Subject: {subject}") && m.Contains(containing))
                : null), $"No mail '{subject}' to {recipient}");
        }
    }

    [CollectionDefinition(Name)]
    public class PortalCollection : ICollectionFixture<PortalFactory>
    {
        /// <summary>
        /// Name used by the [Collection] attributes; tests in one collection share this fixture and
        /// do not run in parallel with each other.
        /// </summary>
        public const string Name = "portal";
    }

    public static class HttpExtensions
    {
        public static async Task<T> Read<T>(this HttpResponseMessage response)
        {
            return await response.Content.ReadFromJsonAsync<T>(PortalFactory.Json);
        }

        /// <summary>
        /// Throws on a non-success status before parsing, unlike PostJson and PutJson, which hand
        /// the response back for the caller to check.
        /// </summary>
        public static async Task<JsonElement> GetJson(this HttpClient client, string url)
        {
            var response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            return await response.Read<JsonElement>();
        }

        public static Task<HttpResponseMessage> PostJson(this HttpClient client, string url, object body)
        {
            return client.PostAsJsonAsync(url, body, PortalFactory.Json);
        }

        public static Task<HttpResponseMessage> PutJson(this HttpClient client, string url, object body)
        {
            return client.PutAsJsonAsync(url, body, PortalFactory.Json);
        }
    }
}
