// Stands in for the building services API, tasks area: a building's tasks (all, or the user's),
// one task, cancelling a task and resolving it. A cancelled or resolved task keeps its record,
// with its new state.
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
