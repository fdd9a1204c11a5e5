// Stands in for the building services API, catering area: a building's menu, the catering task
// types a space type gets, cost codes, and the orders: an order is a catering task stored against
// its booking and space, amended through the task; clearing a room is a task too.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class CateringEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/buildings/{b:int}/catering/menu", (HttpContext context, Store store, int b) =>
                store.IsBuilding(b) ? Api.Ok<RoomServiceModel>(context, store.Items("Catering", "Menu").Where(m => store.IsUnder(m, b))) : Api.NotFound($"Building {b}"));

            api.MapGet("/api/buildings/{b:int}/catering/default-tasks", (HttpContext context, Store store, int b, string spaceType) =>
                store.IsBuilding(b) ? Api.Ok<TaskTypeModel>(context, TaskTypes(store, b, spaceType)) : Api.NotFound($"Building {b}"));

            api.MapGet("/api/buildings/{b:int}/cost-codes", (HttpContext context, Store store, int b) =>
                store.IsBuilding(b) ? Api.Ok<CostCodeModel>(context, store.Items("Catering", "CostCodes").Where(c => store.IsUnder(c, b))) : Api.NotFound($"Building {b}"));

            api.MapPost("/api/nodes/{n:int}/spaces/{s}/catering", async (HttpContext context, Store store, int n, string s) =>
            {
                var body = await Api.BodyAsync(context);
                if (body == null)
                    return Api.BadRequest("A catering body is required");
                var space = BuildingEndpoints.Space(store, n, s);
                var booking = BookingEndpoints.Booking(store, n, (string)body["Booking_Id"]);
                if (space == null || booking == null || !Store.Same((string)booking["Space_Id"], s))
                    return Api.NotFound($"Booking {body["Booking_Id"]} of space {s} on node {n}");
                if ((int?)space["Space_Catering"] != 1)
                    return Api.BadRequest($"{space["Space_Name"]} has no catering");
                if (store.Items("Tasks").Any(t => Store.Same((string)t["Booking_Id"], (string)booking["Booking_Id"]) && (string)t["Task_Type_Name"] == "Catering" && TaskEndpoints.IsOpen(t)))
                    return Api.Conflict("The booking already has a catering order; amend it instead");
                var task = TaskEndpoints.NewTask(store, Api.User(context), space, booking, "Catering", "Catering", body["Catering_Service_Time"]);
                var error = ApplyOrder(store, task, body, (string)space["Space_Type"]);
                if (error != null)
                    return Api.BadRequest(error);
                store.List("Tasks").Add(task);
                return Api.Json(context, new { Task_Id = (int)task["Task_Id"] }, StatusCodes.Status201Created);
            });

            api.MapPut("/api/nodes/{n:int}/tasks/{t:int}/catering", async (HttpContext context, Store store, int n, int t) =>
            {
                var body = await Api.BodyAsync(context);
                if (body == null)
                    return Api.BadRequest("A catering body is required");
                var task = TaskEndpoints.Task(store, n, t);
                if (task == null || (string)task["Task_Type_Name"] != "Catering")
                    return Api.NotFound($"Catering task {t} on node {n}");
                if (!TaskEndpoints.IsOpen(task))
                    return Api.Conflict($"The order is {((string)task["Task_Status"]).ToLowerInvariant()} and can no longer be amended");
                var amended = (JObject)task.DeepClone();
                var space = store.Find("Spaces", "Spaces", "Space_Id", task["Space_Id"]);
                var error = ApplyOrder(store, amended, body, (string)space?["Space_Type"]);
                if (error != null)
                    return Api.BadRequest(error);
                task.Replace(amended);
                return Api.NoContent();
            });

            api.MapPost("/api/nodes/{n:int}/spaces/{s}/clear-room", async (HttpContext context, Store store, int n, string s) =>
            {
                var body = await Api.BodyAsync(context);
                var space = BuildingEndpoints.Space(store, n, s);
                var booking = BookingEndpoints.Booking(store, n, (string)body?["Booking_Id"]);
                if (space == null || booking == null || !Store.Same((string)booking["Space_Id"], s))
                    return Api.NotFound($"Booking {body?["Booking_Id"]} of space {s} on node {n}");
                if (store.Items("Tasks").Any(t => Store.Same((string)t["Booking_Id"], (string)booking["Booking_Id"]) && (string)t["Task_Type_Name"] == "Clear Room" && TaskEndpoints.IsOpen(t)))
                    return Api.Conflict("Clearing is already requested for this booking");
                var task = TaskEndpoints.NewTask(store, Api.User(context), space, booking, "Clear Room", "Cleaning", booking["Booking_End"]);
                task["Task_Description"] = $"Clear {space["Space_Name"]} after {booking["Booking_Name"]}";
                store.List("Tasks").Add(task);
                return Api.Json(context, new { Task_Id = (int)task["Task_Id"] }, StatusCodes.Status201Created);
            });
        }

        private static System.Collections.Generic.IEnumerable<JObject> TaskTypes(Store store, int buildingId, string spaceType) =>
            store.Items("Catering", "TaskTypes").Where(t => store.IsUnder(t, buildingId)
                && (string.IsNullOrEmpty(spaceType) || t["Space_Types"] == null || t["Space_Types"].Values<string>().Any(x => Store.Same(x, spaceType))));

        /// <summary>Writes the order in the body onto the task; the error when the body is not a valid order.</summary>
        private static string ApplyOrder(Store store, JObject task, JObject body, string spaceType)
        {
            var buildingId = store.BuildingOf((int)task["Node_Id"]);
            if (body["Catering_Order"] is not JObject order || !order.Properties().Any() || order.Properties().Any(p => p.Value.Type != JTokenType.Integer || (int)p.Value < 0) || order.Properties().Sum(p => (int)p.Value) == 0)
                return "Catering_Order must map menu items to quantities, at least one above 0";
            var menu = store.Items("Catering", "Menu").Where(m => store.IsUnder(m, buildingId) && (int?)m["Space_Catering_IsEnabled"] == 1).ToList();
            var unknown = order.Properties().FirstOrDefault(p => !menu.Any(m => Store.Same((string)m["Space_Catering_Title"], p.Name)));
            if (unknown != null)
                return $"{unknown.Name} is not on the menu";
            var (service, clearing) = (Api.Time(body["Catering_Service_Time"]), Api.Time(body["Catering_Clearing_Time"]));
            if (service == null || clearing == null || clearing < service)
                return "Catering_Service_Time and Catering_Clearing_Time are required, clearing not before service";
            var costCode = (string)body["Task_Cost_Code"];
            if (string.IsNullOrEmpty(costCode) && TaskTypes(store, buildingId, spaceType).Any(t => (int?)t["Task_Type_Requires_Cost_Code"] == 1))
                return "A cost code is required";
            if (!string.IsNullOrEmpty(costCode) && !store.Items("Catering", "CostCodes").Any(c => store.IsUnder(c, buildingId) && Store.Same((string)c["Cost_Code"], costCode)))
                return $"Unknown cost code {costCode}";

            var lines = order.Properties().Where(p => (int)p.Value > 0).ToList();
            task["Catering_Order"] = new JObject(lines.Select(p => new JProperty(p.Name, p.Value)));
            task["Catering_Total"] = lines.Sum(p => (int)p.Value * (double)menu.First(m => Store.Same((string)m["Space_Catering_Title"], p.Name))["Space_Catering_Cost"]);
            task["Catering_Service_Time"] = service;
            task["Catering_Clearing_Time"] = clearing;
            task["Catering_Attendees"] = (int?)body["Catering_Attendees"] ?? 0;
            task["Catering_Notes"] = (string)body["Catering_Notes"];
            task["Task_Cost_Code"] = costCode;
            task["Task_Description"] = string.Join(",\n", lines.Select(p => $"Item: {p.Name}, Qty: {p.Value}"));
            task["Task_Due_Date"] = service;
            return null;
        }
    }
}
