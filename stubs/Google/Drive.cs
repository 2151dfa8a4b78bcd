// Stand-in for the 2012 Google API client's Drive v2 (Google.Apis.Drive.v2 and .Data): file
// metadata and every revision's content are kept in the local store (LocalStore.cs); a file's
// DownloadUrl points at the store's HttpListener on 127.0.0.1, serving its head revision.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Google.Apis.Authentication;

namespace Google.Apis.Drive.v2.Data
{
    /// <summary>
    /// The real Drive v2 File has many more fields than these six, among them labels and
    /// modifiedDate.
    /// </summary>
    public class File
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string MimeType { get; set; }
        public List<ParentReference> Parents { get; set; }
        public string DownloadUrl { get; set; }
    }

    public class ParentReference
    {
        public string Id { get; set; }
    }

    public class FileList
    {
        public IList<File> Items { get; set; }
        public string NextPageToken { get; set; }
    }
}

namespace Google.Apis.Drive.v2
{
    using Google.Apis.Drive.v2.Data;

    public class DriveService
    {
        /// <summary>
        /// The stub defines only the DriveFile scope, while the real enum also has others such as
        /// full Drive access and read-only access.
        /// </summary>
        public enum Scopes
        {
            [Description("https://www.googleapis.com/auth/drive.file")]
            DriveFile,
        }

        public DriveService(IAuthenticator authenticator)
        {
            Authenticator = authenticator;
            Files = new FilesResource(authenticator);
            LocalStore.StartListener();
        }

        public IAuthenticator Authenticator { get; private set; }
        public FilesResource Files { get; private set; }
    }

    /// <summary>What the store keeps of a file besides its metadata.</summary>
    [DataContract]
    internal class StoredFile
    {
        [DataMember] internal File File;
        [DataMember] internal int Revision;
        [DataMember] internal bool Trashed;
    }

    public class FilesResource
    {
        private const string Index = "drive.xml";
        private const int PageSize = 100;
        private readonly IAuthenticator auth;

        internal FilesResource(IAuthenticator authenticator)
        {
            auth = authenticator;
        }

        private static string ContentPath(string id, int revision)
        {
            return Path.Combine(LocalStore.Root, "drive", id, revision + ".bin");
        }

        /// <summary>The content of a stored file's revision; null if there is none.</summary>
        internal static byte[] ReadContent(string id, string revision)
        {
            int rev;
            lock (LocalStore.Gate)
            {
                if (!int.TryParse(revision, out rev) || !LocalStore.Load<List<StoredFile>>(Index).Any(f => f.File.Id == id))
                    return null;
                string path = ContentPath(id, rev);
                return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
            }
        }

        /// <summary>Gives the work the stored files and the one named id; saves them when it returns.</summary>
        private ServiceRequest<File> Work(string id, System.Func<List<StoredFile>, StoredFile, StoredFile> work)
        {
            return new ServiceRequest<File>(auth, () =>
            {
                var files = LocalStore.Load<List<StoredFile>>(Index);
                StoredFile found = id == null ? null : files.FirstOrDefault(f => f.File.Id == id);
                if (id != null && found == null)
                    throw LocalStore.NotFound(id);
                StoredFile result = work(files, found);
                LocalStore.Save(Index, files);
                return Response(result);
            });
        }

        private static File Response(StoredFile stored)
        {
            if (stored == null)
                return null;
            stored.File.DownloadUrl = LocalStore.BaseUrl + "drive/" + stored.File.Id + "/" + stored.Revision;
            return stored.File;
        }

        /// <summary>Every property that body sets is copied onto target.</summary>
        private static void CopySet(File body, File target)
        {
            foreach (var p in typeof(File).GetProperties())
                if (p.GetValue(body, null) != null)
                    p.SetValue(target, p.GetValue(body, null), null);
        }

        private static StoredFile Store(List<StoredFile> files, StoredFile stored, File body, byte[] content, bool newRevision)
        {
            if (stored == null)
            {
                stored = new StoredFile();
                body.Id = LocalStore.NewId();
                files.Add(stored);
            }
            stored.File = body;
            if (newRevision || stored.Revision == 0)
                stored.Revision++;
            string path = ContentPath(body.Id, stored.Revision);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, content);
            return stored;
        }

        public ServiceRequest<File> Get(string id)
        {
            return Work(id, (files, f) => f);
        }

        /// <summary>
        /// The contentType argument is ignored in this stub, whereas the real client sends it as
        /// the uploaded media's content type.
        /// </summary>
        public UploadRequest Insert(File body, Stream stream, string contentType)
        {
            return new UploadRequest((content, newRevision) => Work(null, (files, f) => Store(files, null, body, content, true)), stream);
        }

        /// <summary>The body replaces the metadata; the content becomes a new revision, or replaces the head one.</summary>
        public UploadRequest Update(File body, string id, Stream stream, string contentType)
        {
            return new UploadRequest((content, newRevision) => Work(id, (files, f) =>
            {
                body.Id = id;
                return Store(files, f, body, content, newRevision);
            }), stream);
        }

        /// <summary>
        /// This stub applies FieldsMask only to top-level property names, matched without regard to
        /// case, unlike the real fields parameter, which also takes nested selections such as
        /// parents(id).
        /// </summary>
        public PatchRequest Patch(File body, string id)
        {
            return new PatchRequest(Work(id, (files, f) => { CopySet(body, f.File); return f; }));
        }

        /// <summary>A new file with the original's metadata and head content, and what body sets.</summary>
        public ServiceRequest<File> Copy(File body, string id)
        {
            return Work(id, (files, f) =>
            {
                var copy = new File();
                CopySet(f.File, copy);
                CopySet(body, copy);
                return Store(files, null, copy, System.IO.File.ReadAllBytes(ContentPath(id, f.Revision)), true);
            });
        }

        public ServiceRequest<File> Delete(string id)
        {
            return Work(id, (files, f) =>
            {
                files.Remove(f);
                Directory.Delete(Path.GetDirectoryName(ContentPath(id, 0)), true);
                return null;
            });
        }

        /// <summary>
        /// The stub keeps the trashed flag outside File, so the returned metadata shows nothing of
        /// it, unlike the real Drive v2 file, whose labels report trashed.
        /// </summary>
        public ServiceRequest<File> Trash(string id)
        {
            return Work(id, (files, f) => { f.Trashed = true; return f; });
        }

        public ServiceRequest<File> Untrash(string id)
        {
            return Work(id, (files, f) => { f.Trashed = false; return f; });
        }

        public ListRequest List()
        {
            return new ListRequest(auth);
        }

        public class UploadRequest
        {
            private readonly System.Func<byte[], bool, ServiceRequest<File>> send;
            private readonly Stream stream;

            internal UploadRequest(System.Func<byte[], bool, ServiceRequest<File>> send, Stream stream)
            {
                this.send = send;
                this.stream = stream;
                NewRevision = true;
            }

            public bool NewRevision { get; set; }
            public File ResponseBody { get; private set; }

            public void Upload()
            {
                var content = new MemoryStream();
                stream.CopyTo(content);
                ResponseBody = send(content.ToArray(), NewRevision).Fetch();
            }
        }

        /// <summary>The response holds only the fields FieldsMask names (comma-separated), when it is set.</summary>
        public class PatchRequest
        {
            private readonly ServiceRequest<File> request;

            internal PatchRequest(ServiceRequest<File> request)
            {
                this.request = request;
            }

            public string FieldsMask { get; set; }

            public File Fetch()
            {
                File file = request.Fetch();
                if (string.IsNullOrEmpty(FieldsMask))
                    return file;
                var masked = new File();
                var names = FieldsMask.Split(',').Select(n => n.Trim().ToLowerInvariant()).ToList();
                foreach (var p in typeof(File).GetProperties())
                    if (names.Contains(p.Name.ToLowerInvariant()))
                        p.SetValue(masked, p.GetValue(file, null), null);
                return masked;
            }
        }

        /// <summary>Pages of PageSize files; PageToken is the index the page starts at.</summary>
        public class ListRequest
        {
            private readonly IAuthenticator auth;

            internal ListRequest(IAuthenticator authenticator)
            {
                auth = authenticator;
            }

            public string PageToken { get; set; }

            public FileList Fetch()
            {
                return new ServiceRequest<FileList>(auth, () =>
                {
                    int start = string.IsNullOrEmpty(PageToken) ? 0 : int.Parse(PageToken);
                    var files = LocalStore.Load<List<StoredFile>>(Index);
                    var page = new FileList { Items = files.Skip(start).Take(PageSize).Select(Response).ToList() };
                    if (start + PageSize < files.Count)
                        page.NextPageToken = (start + PageSize).ToString();
                    return page;
                }).Fetch();
            }
        }
    }
}
