using System;
using System.Collections.Generic;
using DotNetOpenAuth.OAuth2;
using Google.Apis.Authentication;
using Google.Apis.Authentication.OAuth2;
using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
using Google.Apis.Drive.v2;
using System.Net;
using System.IO;
using Google.Apis.Util;
using com.Drareno.SqliteServer;
using com.Drareno.Model;
using Google.Apis.Helper;
using Google.Apis.Drive.v2.Data;
using File = Google.Apis.Drive.v2.Data.File;

namespace Com.Drareno.Google.GDrive
{
    /// <summary>
    /// Uses the same static, single-user design as the task login.
    /// </summary>
    public class GDriveOp
    {
        /// <summary>
        /// The DriveFile scope limits access to files this app created or the user opened with it.
        /// Listing and fetching reach only those files.
        /// </summary>
        private static readonly string Scope = Utilities.GetStringValue(DriveService.Scopes.DriveFile);
        public static DriveService DriveService=null;
        private static string _userName = null;
        private static bool _isSaveToken = false;

        public static void LoginDrive(string userName, bool isSaveToken)  {
            _userName = userName;
            _isSaveToken = isSaveToken;
            var provider = new NativeApplicationClient(GoogleAuthenticationServer.Description);
            provider.ClientIdentifier = "YOUR_CLIENT_ID";
            provider.ClientSecret = "YOUR_CLIENT_SECRET";
            var authenticator =
                new OAuth2Authenticator<NativeApplicationClient>(provider, GetAuthentication);
            DriveService = new DriveService(authenticator);
        }

        /// <summary>
        /// Mirrors the task login, except that a rejected refresh token is dropped silently before
        /// the user is asked again.
        /// </summary>
        private static IAuthorizationState GetAuthentication(NativeApplicationClient client) {
            string pass = new UserTokenServer().GetDESPassword();
            // If there is a cached refresh token available, use it.
            IAuthorizationState state = null;
            var entity = new UserTokenServer().GetEntity(_userName, "GDrive");
            if (entity!=null && !string.IsNullOrEmpty(entity.Token)) {
                state = AuthorizationMgr.GetCachedRefreshToken(entity.Token,pass);      
                if (state != null) {
                    try {
                        client.RefreshToken(state);
                        return state; // Yes - we are done
                    } catch (DotNetOpenAuth.Messaging.ProtocolException) {
                    }
                }
            }

            // Retrieve the authorization from the user
            state = AuthorizationMgr.RequestNativeAuthorization(client, Scope);
            if (_isSaveToken) {
                var stateStr = AuthorizationMgr.SetCachedRefreshToken(state, pass);
                new UserTokenServer().Save(new UserModelTokenModel(0, _userName, stateStr, "GDrive"));
            }
            return state;
        }


        /// <summary>
        /// Retrieve a file's metadata.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <param name="fileId">ID of the file to fetch metadata for.</param>
        /// <returns>File resource.</returns>
        public static File GetFile(DriveService service, String fileId)  {
            try {
                File file = service.Files.Get(fileId).Fetch();
                return file;
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Download a file's content.
        /// </summary>
        /// <param name="authenticator">Authenticator used to authorize the request.</param>
        /// <param name="file">Drive File instance.</param>
        /// <returns>Stream containing the file's content if successful,
        ///          null otherwise.</returns>
        public static Stream DownloadFile(IAuthenticator authenticator,File file) {
            // Files with no stored content have no DownloadUrl and yield null without any request
            // being made.
            if (!String.IsNullOrEmpty(file.DownloadUrl)) {
                try {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(file.DownloadUrl));
                    // This request does not go through the service, so the authorization is
                    // applied to it directly.
                    authenticator.ApplyAuthenticationToRequest(request);

                    // GetResponse throws WebException for error statuses, so the null branch below
                    // sees only other non-200 replies.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    if (response.StatusCode == HttpStatusCode.OK) {
                        // The caller owns this stream and must dispose of it to release the
                        // response.
                        return response.GetResponseStream();
                    } else {
                        Console.WriteLine(
                            "An error occurred: " + response.StatusDescription);
                        return null;
                    }
                } catch (Exception e) {
                    throw e;
                }
            } else {
                // The file doesn't have any content stored on Drive.
                return null;
            }
        }

        /// <summary>
        /// Insert new file.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <param name="title">Title of the file to insert, including the extension.</param>
        /// <param name="description">Description of the file to insert.</param>
        /// <param name="parentId">Parent folder's ID.</param>
        /// <param name="mimeType">MIME type of the file to insert.</param>
        /// <param name="filename">Filename of the file to insert.</param>
        /// <returns>Inserted file metadata.</returns>
        public static File insertFile(DriveService service, String title, String description, String parentId, String mimeType, String filename) {
            File body = new File();
            body.Title = title;
            body.Description = description;
            body.MimeType = mimeType;
            // With an empty or null parentId, no parent reference is sent.
            if (!String.IsNullOrEmpty(parentId)) {
                body.Parents = (new List<ParentReference>() { new ParentReference() { Id = parentId } });
            }

            // File's content.
            byte[] byteArray = System.IO.File.ReadAllBytes(filename);
            // The whole local file is loaded into memory, and an unreadable file throws before any
            // upload starts. mimeType serves as both the metadata type and the upload content
            // type.
            MemoryStream stream = new MemoryStream(byteArray);
            try {
                var request = service.Files.Insert(body, stream, mimeType);
                request.Upload();
                File file = request.ResponseBody;
                return file;
            } catch (Exception e) {
                throw e;
            }
        }


        /// <summary>
        /// Rename a file.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <param name="fileId">ID of the file to rename.</param>
        /// <param name="newTitle">New title for the file.</param>
        /// <returns>Updated file metadata.</returns>
        public static File renameFile(DriveService service, String fileId, String newTitle) {
            try {
                File file = new File();
                file.Title = newTitle;
                var request = service.Files.Patch(file, fileId);
                // The request body carries only the new title. FieldsMask limits the response to
                // the title, so the returned File has only Title filled in.
                request.FieldsMask = "title";
                File updatedFile = request.Fetch();
                return updatedFile;
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Update an existing file's metadata and content.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <param name="fileId">ID of the file to update.</param>
        /// <param name="newTitle">New title for the file.</param>
        /// <param name="newDescription">New description for the file.</param>
        /// <param name="newMimeType">New MIME type for the file.</param>
        /// <param name="newFilename">Filename of the new content to upload.</param>
        /// <param name="newRevision">Whether or not to create a new revision for this file.</param>
        /// <returns>Updated file metadata.</returns>
        public static File updateFile(DriveService service, String fileId, String newTitle, String newDescription,
                                          String newMimeType, String newFilename, bool newRevision) {
            // The metadata is fetched first so the update carries all existing fields, with only
            // title, description and MIME type replaced.
            try {
                // First retrieve the file from the API.
                File file = service.Files.Get(fileId).Fetch();

                // File's new metadata.
                file.Title = newTitle;
                file.Description = newDescription;
                file.MimeType = newMimeType;

                // File's new content.
                byte[] byteArray = System.IO.File.ReadAllBytes(newFilename);
                // The new content is held entirely in memory, and a missing file throws before the
                // update request is sent.
                MemoryStream stream = new MemoryStream(byteArray);

                var request = service.Files.Update(file, fileId, stream, newMimeType);
                // With false, the upload replaces the content of the current head revision instead
                // of adding a new revision.
                request.NewRevision = newRevision;
                request.Upload();
                File updatedFile = request.ResponseBody;

                return updatedFile;
            } catch (Exception e) {
                throw e;
            }
        }


        /// <summary>
        /// Copy an existing file.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <param name="originFileId">ID of the origin file to copy.</param>
        /// <param name="copyTitle">Title of the copy.</param>
        /// <returns>The copied file.</returns>
        public static File CopyFile(DriveService service, String originFileId, String copyTitle) {
            File copiedFile = new File();
            // Only the title is set, so all other metadata of the copy comes from the original
            // file.
            copiedFile.Title = copyTitle;
            try {
                return service.Files.Copy(copiedFile, originFileId).Fetch();
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Permanently delete a file, skipping the trash.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <param name="fileId">ID of the file to delete.</param>
        public static void DeleteFile(DriveService service, String fileId) {
            try {
                service.Files.Delete(fileId).Fetch();
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Retrieve a list of File resources.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <returns>List of File resources.</returns>
        public static System.Collections.Generic.List<File> RetrieveAllFiles(DriveService service) {
            System.Collections.Generic.List<File> result = new System.Collections.Generic.List<File>();
            var request = service.Files.List();
            // Pages are requested until NextPageToken comes back empty.
            do {
                try {
                    var files = request.Fetch();
                    result.AddRange(files.Items);
                    request.PageToken = files.NextPageToken;
                } catch (Exception e) {
                    // A failed page is raised, so no partial list passes for the whole one.
                    throw e;
                }
            } while (!String.IsNullOrEmpty(request.PageToken));
            return result;
        }

        /// <summary>
        /// Move a file to the trash.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <param name="fileId">ID of the file to trash.</param>
        /// <returns>The file that was trashed.</returns>
        public static File TrashFile(DriveService service, String fileId) {
            try {
                // A trashed file can be brought back with RestoreFile, while DeleteFile cannot be
                // undone.
                return service.Files.Trash(fileId).Fetch();
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Restore a file from the trash.
        /// </summary>
        /// <param name="service">Drive API service instance.</param>
        /// <param name="fileId">ID of the file to restore.</param>
        /// <returns>The file that was restored.</returns>
        public static File RestoreFile(DriveService service, String fileId) {
            try {
                return service.Files.Untrash(fileId).Fetch();
            } catch (Exception e) {
                throw e;
            }
        }
    }
}
