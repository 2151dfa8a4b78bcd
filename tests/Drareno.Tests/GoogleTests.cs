/*
 * Exercises the Google Tasks and Drive operations end to end. Each test logs an account into one
 * service, reads the service object that the login leaves in GTaskOp or GDriveOp, and checks each
 * change by listing or downloading again. The constructor runs before every test, so each test
 * starts on a newly created main database. The token test reads what the logins stored through
 * UserTokenServer, keyed by account and by the names "GTask" and "GDrive".
 */
using System.IO;
using System.Linq;
using System.Net;
using Com.Drareno.Google.GDrive;
using Com.Drareno.Google.GTask;
using com.Drareno.SqliteServer;
using DotNetOpenAuth.OAuth2;
using Google.Apis.Authentication.OAuth2;
using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
using Google.Apis.Drive.v2;
using Google.Apis.Tasks.v1.Data;
using Xunit;

namespace Drareno.Tests
{
    // 001 against the Google stand-in in stubs/Google, called as GoogleSync calls it.
    public class GoogleTests
    {
        public GoogleTests()
        {
            // Deletes and recreates the main database, so rows written by an earlier test are
            // gone.
            TestDb.Fresh();
        }

        [Fact]
        public void TaskLists_AreInsertedListedRenamedAndDeleted()
        {
            GTaskOp.LoginTask("lists@example.com", false);
            // Read only after LoginTask, because the test relies on that login to set the static
            // TasksService.
            var svc = GTaskOp.TasksService;
            string id = TaskListOp.Insert(svc, "Home");
            TaskListOp.Update(svc, id, "Work");
            // Single also fails if the renamed list is missing or appears twice.
            Assert.Equal("Work", TaskListOp.List(svc).Single(l => l.Id == id).Title);
            TaskListOp.Delete(svc, id);
            Assert.DoesNotContain(TaskListOp.List(svc), l => l.Id == id);
        }

        [Fact]
        public void TaskUpdate_KeepsTheTaskOpen_AndClearRemovesOnlyCompletedTasks()
        {
            GTaskOp.LoginTask("tasks@example.com", false);
            var svc = GTaskOp.TasksService;
            string list = TaskListOp.Insert(svc, "Notes");
            TaskOp.Insert(svc, list, new Task { Title = "a", Status = "needsAction" });
            TaskOp.Insert(svc, list, new Task { Title = "b", Status = "completed" });
            // The id is recovered by title, so the titles inserted above must stay distinct for
            // Single to succeed.
            string aId = TaskOp.List(list, svc).Single(t => t.Title == "a").Id;

            TaskOp.Update(svc, list, aId, new Task { Title = "a2", Notes = "n", Status = "needsAction" });
            Task a = TaskOp.Get(svc, list, aId);
            Assert.Equal(new[] { "a2", "n", "needsAction" }, new[] { a.Title, a.Notes, a.Status });

            TaskOp.Clear(svc, list);
            // An exact one-item sequence shows that the completed task "b" went and the open "a2"
            // stayed.
            Assert.Equal(new[] { "a2" }, TaskOp.List(list, svc).Select(t => t.Title));
        }

        [Fact]
        public void DriveBackup_IsUploadedFoundDownloadedAndUpdatedAsANewRevision()
        {
            GDriveOp.LoginDrive("drive@example.com", false);
            var svc = GDriveOp.DriveService;
            // TestEnvironment.Root is the per-run temporary folder, so the upload file never lands
            // in the user's data.
            string path = Path.Combine(TestEnvironment.Root, "upload.db");
            File.WriteAllText(path, "first");
            var inserted = GDriveOp.insertFile(svc, "notes.db", string.Empty, string.Empty, "application/x-sqlite3", path);

            var found = GDriveOp.RetrieveAllFiles(svc).Single(f => f.Id == inserted.Id);
            Assert.Equal("notes.db", found.Title);
            // DownloadFile takes the authenticator and the file's metadata, and Read drains and
            // closes the returned stream.
            Assert.Equal("first", Read(GDriveOp.DownloadFile(svc.Authenticator, found)));

            File.WriteAllText(path, "second");
            var updated = GDriveOp.updateFile(svc, found.Id, "notes.db", string.Empty, "application/x-sqlite3", path, true);
            Assert.Equal("second", Read(GDriveOp.DownloadFile(svc.Authenticator, updated)));
            // The earlier revision is kept.
            Assert.Equal("first", Read(GDriveOp.DownloadFile(svc.Authenticator, found)));
        }

        [Fact]
        public void SavedToken_IsReusedOnTheNextLoginOfTheSameService()
        {
            GTaskOp.LoginTask("saved@example.com", true);
            TaskListOp.List(GTaskOp.TasksService);
            GDriveOp.LoginDrive("saved@example.com", true);
            GDriveOp.RetrieveAllFiles(GDriveOp.DriveService);
            string token = new UserTokenServer().GetEntity("saved@example.com", "GDrive").Token;
            // The Tasks and Drive logins of one account must leave different stored tokens.
            Assert.NotEqual(new UserTokenServer().GetEntity("saved@example.com", "GTask").Token, token);

            GDriveOp.LoginDrive("saved@example.com", true);
            GDriveOp.RetrieveAllFiles(GDriveOp.DriveService);
            // An unchanged stored token after a second Drive login shows that it was reused and
            // not replaced.
            Assert.Equal(token, new UserTokenServer().GetEntity("saved@example.com", "GDrive").Token);
        }

        [Fact]
        public void DriveListing_ThatIsRefused_Throws()
        {
            // The server no longer takes the access token, as after it expired.
            var svc = new DriveService(new OAuth2Authenticator<NativeApplicationClient>(
                new NativeApplicationClient(GoogleAuthenticationServer.Description), c => new AuthorizationState { AccessToken = "expired" }));
            // A refused request surfaces as WebException, not as an empty listing.
            Assert.Throws<WebException>(() => GDriveOp.RetrieveAllFiles(svc));
        }

        /// <summary>
        /// Reads the whole stream as text, and disposing the reader also closes the stream.
        /// </summary>
        private static string Read(Stream s)
        {
            using (var r = new StreamReader(s))
                return r.ReadToEnd();
        }
    }
}
