// Stands in for the building services API, tasks area: a building's tasks (all, or the user's),
// one task, cancelling a task and resolving it, taking a task and giving it back, the categories of
// fault to report and reporting one (a new open task for the space). A cancelled or resolved task
// keeps its record, with its new state.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class TaskEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/buildings/{b:int}/tasks", (HttpContext context, Store store, int b, bool? mine) =>
                store.IsBuilding(b)
                    ? Api.Ok<TaskModel>(context, store.Items("Tasks").Where(t => store.IsUnder(t, b) && (mine != true || store.IsUser(t["Task_Owner"]))).OrderBy(t => Api.Time(t["Task_Due_Date"])))
                    : Api.NotFound($"Building {b}"));

            api.MapGet("/api/buildings/{b:int}/tasks/categories", (HttpContext context, Store store, int b) =>
                store.IsBuilding(b) ? Api.Ok<TaskCategoryModel>(context, store.Items("TaskCategories")) : Api.NotFound($"Building {b}"));

            // Body: {"Task_Category_Name", "Task_Type_Name", "Task_Description", "Equip_Id"}; the task is due in a day.
            api.MapPost("/api/nodes/{n:int}/spaces/{s}/tasks", async (HttpContext context, Store store, int n, string s) =>
            {
                var space = store.Find("Spaces", "Spaces", "Space_Id", s);
                if (space == null || !store.IsUnder(space, n))
                    return Api.NotFound($"Space {s} on node {n}");
                var body = await Api.BodyAsync(context);
                if (string.IsNullOrEmpty((string)body?["Task_Category_Name"]) || string.IsNullOrEmpty((string)body["Task_Type_Name"]))
                    return Api.BadRequest("Task_Category_Name and Task_Type_Name are required");
                var task = new JObject
                {
                    ["Task_Id"] = store.NextId(),
                    ["Task_Type_Name"] = body["Task_Type_Name"],
                    ["Task_Category_Name"] = body["Task_Category_Name"],
                    ["Task_Status"] = "Open",
                    ["Task_Description"] = body["Task_Description"],
                    ["Task_Due_Date"] = DateTime.UtcNow.AddDays(1),
                    ["Task_Priority"] = 0,
                    ["Task_Owner"] = null,
                    ["Task_Created_By"] = Api.User(context)["Email"],
                    ["Node_Id"] = space["Node_Id"],
                    ["Space_Id"] = space["Space_Id"],
                    ["Space_Name"] = space["Space_Name"],
                    ["Meta_Loc_Zone"] = space["Meta_Loc_Zone"],
                    ["Equip_Id"] = body["Equip_Id"]
                };
                store.List("Tasks").Add(task);
                return Api.Json(context, task.ToObject<TaskModel>(), StatusCodes.Status201Created);
            });

            api.MapPut("/api/nodes/{n:int}/tasks/{t:int}/owner", (HttpContext context, Store store, int n, int t) => SetOwner(store, n, t, Api.User(context)));
            api.MapDelete("/api/nodes/{n:int}/tasks/{t:int}/owner", (HttpContext context, Store store, int n, int t) => SetOwner(store, n, t, null));

            api.MapGet("/api/buildings/{b:int}/tasks/{t:int}", (HttpContext context, Store store, int b, int t) =>
            {
                var task = Task(store, b, t);
                return task == null ? Api.NotFound($"Task {t} in building {b}") : Api.Ok<TaskModel>(context, task);
            });

            api.MapDelete("/api/nodes/{n:int}/tasks/{t:int}", (Store store, int n, int t) => Close(store, n, t, "Cancelled", null));

            // Body (optional): {"Resolve_Notes": "..."}.
            api.MapPut("/api/nodes/{n:int}/tasks/{t:int}/resolve", async (HttpContext context, Store store, int n, int t) =>
                Close(store, n, t, "Resolved", (string)(await Api.BodyAsync(context))?["Resolve_Notes"]));
        }

        public static bool IsOpen(JToken task) => (string)task["Task_Status"] != "Resolved" && (string)task["Task_Status"] != "Cancelled";

        /// <summary>The task when it lies under the node, else null.</summary>
        public static JObject Task(Store store, int nodeId, int taskId)
        {
            var task = store.Find("Tasks", null, "Task_Id", taskId);
            return task != null && store.IsUnder(task, nodeId) ? task : null;
        }

        /// <summary>A new open task for the space and booking, due at the given time.</summary>
        public static JObject NewTask(Store store, JObject user, JObject space, JObject booking, string type, string category, JToken due) => new JObject
        {
            ["Task_Id"] = store.NextId(),
            ["Task_Type_Name"] = type,
            ["Task_Category_Name"] = category,
            ["Task_Status"] = "Open",
            ["Task_Description"] = null,
            ["Task_Due_Date"] = Api.Time(due),
            ["Task_Priority"] = 0,
            ["Task_Owner"] = null,
            ["Task_Created_By"] = user["Email"],
            ["Node_Id"] = space["Node_Id"],
            ["Space_Id"] = space["Space_Id"],
            ["Space_Name"] = space["Space_Name"],
            ["Meta_Loc_Zone"] = space["Meta_Loc_Zone"],
            ["Booking_Id"] = booking["Booking_Id"],
            ["Booking_Start"] = booking["Booking_Start"]
        };

        /// <summary>Gives an open task to the user, or (user null) takes it back from whoever has it.</summary>
        private static IResult SetOwner(Store store, int nodeId, int taskId, JObject user)
        {
            var task = Task(store, nodeId, taskId);
            if (task == null)
                return Api.NotFound($"Task {taskId} on node {nodeId}");
            if (!IsOpen(task))
                return Api.Conflict($"Task {taskId} is {((string)task["Task_Status"]).ToLowerInvariant()}");
            if (user != null && !string.IsNullOrEmpty((string)task["Task_Owner"]) && !Store.Same((string)task["Task_Owner"], (string)user["Email"]))
                return Api.Conflict($"Task {taskId} is taken");
            task["Task_Owner"] = user?["Email"];
            return Api.NoContent();
        }

        private static IResult Close(Store store, int nodeId, int taskId, string status, string notes)
        {
            var task = Task(store, nodeId, taskId);
            if (task == null)
                return Api.NotFound($"Task {taskId} on node {nodeId}");
            if (!IsOpen(task))
                return Api.Conflict($"Task {taskId} is already {((string)task["Task_Status"]).ToLowerInvariant()}");
            task["Task_Status"] = status;
            task["Task_Closed_Time"] = DateTime.UtcNow;
            if (notes != null)
                task["Resolve_Notes"] = notes;
            return Api.NoContent();
        }
    }
}
