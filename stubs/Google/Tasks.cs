// Stand-in for the 2012 Google API client's Tasks v1 (Google.Apis.Tasks.v1 and .Data): task lists
// and tasks are kept in the local store (LocalStore.cs), fields as given.
using System.Collections.Generic;
using System.ComponentModel;
using Google.Apis.Authentication;

namespace Google.Apis.Tasks.v1.Data
{
    public class TaskList
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    public class TaskLists
    {
        public IList<TaskList> Items { get; set; }
    }

    public class Task
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }
        public string Due { get; set; }
        public string ETag { get; set; }
        public string Status { get; set; }
    }

    public class Tasks
    {
        public IList<Task> Items { get; set; }
    }
}

namespace Google.Apis.Tasks.v1
{
    using Google.Apis.Tasks.v1.Data;

    public class TasksService
    {
        /// <summary>
        /// The stub defines only the Tasks scope, while the real enum also has a read-only one.
        /// </summary>
        public enum Scopes
        {
            [Description("https://www.googleapis.com/auth/tasks")]
            Tasks,
        }

        public TasksService(IAuthenticator authenticator)
        {
            Tasklists = new TasklistsResource(authenticator);
            Tasks = new TasksResource(authenticator);
        }

        public TasklistsResource Tasklists { get; private set; }
        public TasksResource Tasks { get; private set; }
    }

    public class TasklistsResource
    {
        internal const string File = "tasklists.xml";
        private readonly IAuthenticator auth;

        internal TasklistsResource(IAuthenticator authenticator)
        {
            auth = authenticator;
        }

        internal static List<TaskList> All()
        {
            return LocalStore.Load<List<TaskList>>(File);
        }

        internal static int IndexOf(List<TaskList> lists, string id)
        {
            int i = lists.FindIndex(l => l.Id == id);
            if (i < 0)
                throw LocalStore.NotFound(id);
            return i;
        }

        public ServiceRequest<TaskLists> List()
        {
            return new ServiceRequest<TaskLists>(auth, () => new TaskLists { Items = All() });
        }

        public ServiceRequest<TaskList> Get(string id)
        {
            return new ServiceRequest<TaskList>(auth, () => { var lists = All(); return lists[IndexOf(lists, id)]; });
        }

        public ServiceRequest<TaskList> Insert(TaskList body)
        {
            return new ServiceRequest<TaskList>(auth, () =>
            {
                var lists = All();
                body.Id = LocalStore.NewId();
                lists.Add(body);
                LocalStore.Save(File, lists);
                return body;
            });
        }

        public ServiceRequest<TaskList> Update(TaskList body, string id)
        {
            return new ServiceRequest<TaskList>(auth, () =>
            {
                var lists = All();
                body.Id = id;
                lists[IndexOf(lists, id)] = body;
                LocalStore.Save(File, lists);
                return body;
            });
        }

        /// <summary>Deletes the list and its tasks.</summary>
        public ServiceRequest<string> Delete(string id)
        {
            return new ServiceRequest<string>(auth, () =>
            {
                var lists = All();
                lists.RemoveAt(IndexOf(lists, id));
                LocalStore.Save(File, lists);
                System.IO.File.Delete(System.IO.Path.Combine(LocalStore.Root, TasksResource.FileOf(id)));
                return string.Empty;
            });
        }
    }

    public class TasksResource
    {
        private readonly IAuthenticator auth;

        internal TasksResource(IAuthenticator authenticator)
        {
            auth = authenticator;
        }

        internal static string FileOf(string taskList)
        {
            return "tasks-" + taskList + ".xml";
        }

        /// <summary>The tasks of a list that exists; the work is given them and saves them when it returns true.</summary>
        private ServiceRequest<T> Work<T>(string taskList, System.Func<List<Task>, T> work, bool save)
        {
            return new ServiceRequest<T>(auth, () =>
            {
                TasklistsResource.IndexOf(TasklistsResource.All(), taskList);
                var tasks = LocalStore.Load<List<Task>>(FileOf(taskList));
                T result = work(tasks);
                if (save)
                    LocalStore.Save(FileOf(taskList), tasks);
                return result;
            });
        }

        private static int IndexOf(List<Task> tasks, string id)
        {
            int i = tasks.FindIndex(t => t.Id == id);
            if (i < 0)
                throw LocalStore.NotFound(id);
            return i;
        }

        public ServiceRequest<Data.Tasks> List(string taskList)
        {
            return Work(taskList, tasks => new Data.Tasks { Items = tasks }, false);
        }

        public ServiceRequest<Task> Get(string taskList, string id)
        {
            return Work(taskList, tasks => tasks[IndexOf(tasks, id)], false);
        }

        public ServiceRequest<Task> Insert(Task body, string taskList)
        {
            return Work(taskList, tasks => { body.Id = LocalStore.NewId(); tasks.Add(body); return body; }, true);
        }

        /// <summary>
        /// The ETag is kept as the body gives it, whereas the real service gives a task a new ETag
        /// whenever it changes.
        /// </summary>
        public ServiceRequest<Task> Update(Task body, string taskList, string id)
        {
            return Work(taskList, tasks => { body.Id = id; tasks[IndexOf(tasks, id)] = body; return body; }, true);
        }

        public ServiceRequest<string> Delete(string taskList, string id)
        {
            return Work(taskList, tasks => { tasks.RemoveAt(IndexOf(tasks, id)); return string.Empty; }, true);
        }

        /// <summary>Removes the completed tasks from the list.</summary>
        public ServiceRequest<string> Clear(string taskList)
        {
            // This stub deletes completed tasks outright, unlike the real Tasks service, which
            // marks them hidden so that a default listing no longer returns them.
            return Work(taskList, tasks => { tasks.RemoveAll(t => t.Status == "completed"); return string.Empty; }, true);
        }
    }
}
