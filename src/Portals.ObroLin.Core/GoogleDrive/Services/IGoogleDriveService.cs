/*
 * Abstracts Google Drive access: downloading a file by id into memory along with its name and MIME
 * type, uploading a form file under a named parent with a given name, and listing files.
 */
using Google.Apis.Drive.v3.Data;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.GoogleDrive.Services
{
    public interface IGoogleDriveService
    {
        Task<(MemoryStream file, string name, string mime)> DownloadFile(string fileId);
        Task<global::Google.Apis.Drive.v3.Data.File> UploadFile(IFormFile file, string fileName, string parentName);

        Task<IEnumerable<global::Google.Apis.Drive.v3.Data.File>> GetFilesAsync();
    }
}
