/*
 * Uploads a file through the drive API as multipart form data, with a named parent. It finds the
 * file in the listing by the returned id and downloads it again. The download must return the
 * original content type, file name and bytes.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class DriveTests
    {
        private readonly PortalFactory _factory;

        public DriveTests(PortalFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task FilesAreUploadedListedAndDownloaded()
        {
            var admin = await _factory.SignedInClient();
            var content = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("site photo bytes"));
            content.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            // The form fields are named "file" and "parent", and the file part carries its own
            // name "site.jpg".
            var form = new MultipartFormDataContent { { content, "file", "site.jpg" }, { new StringContent("Harbor"), "parent" } };

            var uploaded = await (await admin.PostAsync("/api/drive/files", form)).Read<System.Text.Json.JsonElement>();

            // The id is read as a string, not a Guid, and the listing and download use it as is.
            var id = uploaded.GetProperty("id").GetString();
            var listed = (await admin.GetJson("/api/drive/files")).EnumerateArray().Single(f => f.GetProperty("id").GetString() == id);
            Assert.Equal("site.jpg", listed.GetProperty("name").GetString());
            // The single parent sent in the form comes back as the only entry of a "parents"
            // array.
            Assert.Equal("Harbor", listed.GetProperty("parents").EnumerateArray().Single().GetString());
            var download = await admin.GetAsync($"/api/drive/files/{id}");
            // The download echoes the upload's content type and file name and returns the same
            // bytes.
            Assert.Equal("image/jpeg", download.Content.Headers.ContentType.MediaType);
            Assert.Equal("site.jpg", download.Content.Headers.ContentDisposition.FileName);
            Assert.Equal("site photo bytes", await download.Content.ReadAsStringAsync());
        }
    }
}
