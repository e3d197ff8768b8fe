/*
 * Wraps one Drive v3 client, built at construction from the GoogleDrive:BaseUri setting and kept
 * for the service's lifetime, and uses it for three calls: fetching a file's content with its name
 * and MIME type, creating a file from an uploaded form file under a single parent, and listing
 * files.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Portals.ObroLin.Core.GoogleDrive.Services
{
    internal class GoogleDriveService : IGoogleDriveService
    {
        private readonly DriveService _driveService;

        public GoogleDriveService(IConfiguration configuration)
        {
            _driveService = new DriveService(new BaseClientService.Initializer
            {
                ApplicationName = "ObroLin Portal",
                BaseUri = configuration["GoogleDrive:BaseUri"]
            });
        }

        public async Task<(MemoryStream file, string name, string mime)> DownloadFile(string fileId)
        {
            // The same Get request runs twice, first for the metadata and then through
            // DownloadAsync for the content, so each id costs two round trips.
            var request = _driveService.Files.Get(fileId);
            var metadata = await request.ExecuteAsync();
            var stream = new MemoryStream();
            await request.DownloadAsync(stream);
            // Rewinds so the caller reads from the first byte; the returned stream is handed over
            // to the caller.
            stream.Position = 0;
            return (stream, metadata.Name, metadata.MimeType);
        }

        public async Task<global::Google.Apis.Drive.v3.Data.File> UploadFile(IFormFile file, string fileName, string parentName)
        {
            var metadata = new global::Google.Apis.Drive.v3.Data.File
            {
                Name = fileName,
                MimeType = file.ContentType,
                Parents = new List<string> { parentName }
            };

            using (var stream = file.OpenReadStream())
            {
                var request = _driveService.Files.Create(metadata, stream, file.ContentType);
                await request.UploadAsync();
                return request.ResponseBody;
            }
        }

        public async Task<IEnumerable<global::Google.Apis.Drive.v3.Data.File>> GetFilesAsync()
        {
            var fileList = await _driveService.Files.List().ExecuteAsync();
            return fileList.Files;
        }
    }
}
