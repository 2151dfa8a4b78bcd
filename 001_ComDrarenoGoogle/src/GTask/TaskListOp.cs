/*
 * Thin static wrappers around the Tasks API task-list calls. Each method takes a TasksService,
 * such as GTaskOp.TasksService after LoginTask, and runs its request synchronously through Fetch.
 * Exceptions are not caught here.
 */
using System;
using System.Collections.Generic;
using Google.Apis.Tasks.v1.Data;

namespace Com.Drareno.Google.GTask
{
    public class TaskListOp
    {
        public static IList<TaskList> List(global::Google.Apis.Tasks.v1.TasksService service) {
            TaskLists tls = service.Tasklists.List().Fetch();
            return tls.Items;
        }

        public static TaskList Get(global::Google.Apis.Tasks.v1.TasksService service, String id) {
            return service.Tasklists.Get(id).Fetch();
        }

        public static String Insert(global::Google.Apis.Tasks.v1.TasksService service, String title) {
            TaskList tl = new TaskList();
            tl.Title = title;
            tl = service.Tasklists.Insert(tl).Fetch();
            // Only the server-assigned id is returned; the caller needs it for Get, Update or
            // Delete.
            return tl.Id;
        }

        public static void Update(global::Google.Apis.Tasks.v1.TasksService service, String id, String title) {
            // Fetching the list first means the full resource is sent back with only its title
            // changed.
            TaskList tl = service.Tasklists.Get(id).Fetch();
            tl.Title = title;
            service.Tasklists.Update(tl, tl.Id).Fetch();
        }

        public static void Delete(global::Google.Apis.Tasks.v1.TasksService service, String id) {
            service.Tasklists.Delete(id).Fetch();
        }
    }
}
