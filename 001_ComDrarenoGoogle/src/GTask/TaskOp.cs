/*
 * Static wrappers for tasks inside a single task list named by its id. Each call runs
 * synchronously through Fetch and lets exceptions propagate. List takes its arguments in a
 * different order from the other methods.
 */
using System;
using System.Collections.Generic;
using Google.Apis.Tasks.v1.Data;

namespace Com.Drareno.Google.GTask
{
    public class TaskOp
    {
        public static IList<Task> List(String taskList, global::Google.Apis.Tasks.v1.TasksService service) {
            Tasks ts = service.Tasks.List(taskList).Fetch();
            return ts.Items;
        }
        public static Task Get(global::Google.Apis.Tasks.v1.TasksService service, String taskList, String id) {
            return service.Tasks.Get(taskList, id).Fetch();
        }

        /// <summary>
        /// The task returned by the server is discarded, so the caller does not learn the new
        /// task's id.
        /// </summary>
        public static void Insert(global::Google.Apis.Tasks.v1.TasksService service, String taskList, Task task) {
            service.Tasks.Insert(task, taskList).Fetch();
        }

        /// <summary>
        /// The current task is read first. Only title, notes, due and ETag are copied from the
        /// given task, so its other fields keep their server values.
        /// </summary>
        public static void Update(global::Google.Apis.Tasks.v1.TasksService service, String taskList, String id, Task task) {
            Task t = service.Tasks.Get(taskList, id).Fetch();
            t.Title = task.Title;
            t.Notes = task.Notes;
            t.Due = task.Due;
            t.ETag = task.ETag;
            // The fetched task's own Id is used. Fields of the passed task other than the four
            // copied above are ignored.
            service.Tasks.Update(t, taskList, t.Id).Fetch();
        }

        public static void Delete(global::Google.Apis.Tasks.v1.TasksService service, String taskList, String id) {
            service.Tasks.Delete(taskList, id).Fetch();
        }

        /// <summary>
        /// Here id is a task-list id, not a task id. In the Tasks API, clear acts on the completed
        /// tasks of that list.
        /// </summary>
        public static void Clear(global::Google.Apis.Tasks.v1.TasksService service, String id) {
            service.Tasks.Clear(id).Fetch();
        }
    }
}
