// Stand-in for the Google Drive v3 client library and the Drive server behind it: the package is not
// served here, so this keeps the members the portal calls and stores each file, with its metadata,
// in the local folder that BaseClientService.Initializer.BaseUri names (a path or a file:// URI).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Google.Apis.Services
{
    public abstract class BaseClientService
    {
        public class Initializer
        {
            public string ApplicationName { get; set; }

            public string BaseUri { get; set; }
        }
    }
}

namespace Google.Apis.Drive.v3.Data
{
    public class File
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string MimeType { get; set; }

        public IList<string> Parents { get; set; }
    }

    public class FileList
    {
        public IList<File> Files { get; set; }
    }
}

namespace Google.Apis.Drive.v3
{
    using Google.Apis.Services;

    public class DriveService : BaseClientService
    {
        public DriveService(Initializer initializer)
        {
            // A null BaseUri falls back to a "drive" folder under the temp path, whereas the real
            // client sends HTTP requests to the Google Drive endpoint.
            var baseUri = initializer.BaseUri ?? Path.Combine(Path.GetTempPath(), "drive");
            var folder = Uri.TryCreate(baseUri, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : baseUri;
            Directory.CreateDirectory(folder);
            Files = new FilesResource(folder);
        }

        public FilesResource Files { get; }
    }

    public class FilesResource
    {
        private readonly string _folder;

        public FilesResource(string folder)
        {
            _folder = folder;
        }

        public CreateMediaUpload Create(Data.File body, Stream stream, string contentType) => new CreateMediaUpload(_folder, body, stream, contentType);

        public ListRequest List() => new ListRequest(_folder);

        public GetRequest Get(string fileId) => new GetRequest(_folder, fileId);

        private static string MetadataPath(string folder, string id) => Path.Combine(folder, id + ".json");

        public class CreateMediaUpload
        {
            private readonly string _folder;
            private readonly Data.File _body;
            private readonly Stream _stream;
            private readonly string _contentType;

            public CreateMediaUpload(string folder, Data.File body, Stream stream, string contentType)
            {
                _folder = folder;
                _body = body;
                _stream = stream;
                _contentType = contentType;
            }

            public Data.File ResponseBody { get; private set; }

            /// <summary>
            /// Returns a plain Task and lets I/O errors throw; the real UploadAsync returns an
            /// IUploadProgress and reports failure through it.
            /// </summary>
            public async Task UploadAsync()
            {
                var file = new Data.File
                {
                    Id = Guid.NewGuid().ToString("N"),
                    Name = _body.Name,
                    MimeType = _body.MimeType ?? _contentType,
                    Parents = _body.Parents
                };
                using (var content = System.IO.File.Create(Path.Combine(_folder, file.Id)))
                {
                    await _stream.CopyToAsync(content);
                }
                await System.IO.File.WriteAllTextAsync(MetadataPath(_folder, file.Id), JsonSerializer.Serialize(file));
                ResponseBody = file;
            }
        }

        public class ListRequest
        {
            private readonly string _folder;

            public ListRequest(string folder)
            {
                _folder = folder;
            }

            /// <summary>
            /// Returns every stored file with all fields, including Parents, in one page; the real
            /// request pages its results and returns only default fields unless Fields is set.
            /// </summary>
            public async Task<Data.FileList> ExecuteAsync()
            {
                var files = new List<Data.File>();
                foreach (var path in Directory.GetFiles(_folder, "*.json").OrderBy(System.IO.File.GetCreationTimeUtc))
                {
                    files.Add(JsonSerializer.Deserialize<Data.File>(await System.IO.File.ReadAllTextAsync(path)));
                }
                return new Data.FileList { Files = files };
            }
        }

        public class GetRequest
        {
            private readonly string _folder;
            private readonly string _fileId;

            public GetRequest(string folder, string fileId)
            {
                _folder = folder;
                _fileId = fileId;
            }

            public async Task<Data.File> ExecuteAsync()
            {
                return JsonSerializer.Deserialize<Data.File>(await System.IO.File.ReadAllTextAsync(MetadataPath(_folder, Path.GetFileName(_fileId))));
            }

            public async Task DownloadAsync(Stream stream)
            {
                using (var content = System.IO.File.OpenRead(Path.Combine(_folder, Path.GetFileName(_fileId))))
                {
                    await content.CopyToAsync(stream);
                }
            }
        }
    }
}
