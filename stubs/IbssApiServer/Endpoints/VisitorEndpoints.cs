// Stands in for the building services API, visitors area: the user's visitors in a building
// (active, or cancelled and denied), one visit, registering, amending, approving, denying and
// cancelling a visit, and checking a visitor in and out.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class VisitorEndpoints
    {
        private static readonly string[] Inactive = { "Cancelled", "Denied" };

        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/buildings/{b:int}/visitors", (HttpContext context, Store store, int b, bool? active) =>
                store.IsBuilding(b)
                    ? Api.Ok<VisitModel>(context, store.Items("Visitors").Where(v => store.IsUnder(v, b) && store.IsUser(v["Visit_Host_Email"])
                        && (active == null || active == !Inactive.Contains((string)v["Visit_Status"]))).OrderBy(v => Api.Time(v["Visit_Start_Date"])))
                    : Api.NotFound($"Building {b}"));

            // An unknown visitor is no error: the answer holds no visit.
            api.MapGet("/api/buildings/{b:int}/visitors/{visitorId}", (HttpContext context, Store store, int b, string visitorId) =>
            {
                var visit = Visit(store, b, visitorId);
                return visit == null ? Api.NoContent() : Api.Ok<VisitModel>(context, visit);
            });

            // Body: a VisitModel without Visit_Id; the signed-in user is the host.
            api.MapPost("/api/buildings/{b:int}/visitors", async (HttpContext context, Store store, int b) =>
            {
                if (!store.IsBuilding(b))
                    return Api.NotFound($"Building {b}");
                var user = Api.User(context);
                var visit = new JObject
                {
                    ["Visit_Id"] = $"V-{store.NextId()}",
                    ["Node_Id"] = b,
                    ["Visit_Host_Name"] = user["DisplayName"],
                    ["Visit_Host_Email"] = user["Email"],
                    ["Visit_Status"] = "Approved",
                    ["Visit_IsCheckedIn"] = false,
                    ["Booking_Name"] = ""
                };
                var error = Apply(visit, await Api.BodyAsync(context));
                if (error != null)
                    return error;
                store.List("Visitors").Add(visit);
                return Api.Json(context, visit.ToObject<VisitModel>(), StatusCodes.Status201Created);
            });

            // Body: a VisitModel; the visitor's details, times, location and comments are taken from it.
            api.MapPut("/api/buildings/{b:int}/visitors/{visitorId}", async (HttpContext context, Store store, int b, string visitorId) =>
            {
                var visit = Visit(store, b, visitorId);
                if (visit == null)
                    return Api.NotFound($"Visitor {visitorId} in building {b}");
                if (Inactive.Contains((string)visit["Visit_Status"]))
                    return Api.Conflict($"The visit is {((string)visit["Visit_Status"]).ToLowerInvariant()}");
                var changed = (JObject)visit.DeepClone();
                var error = Apply(changed, await Api.BodyAsync(context));
                if (error != null)
                    return error;
                visit.Replace(changed);
                return Api.Ok<VisitModel>(context, changed);
            });

            api.MapPut("/api/buildings/{b:int}/visitors/{visitorId}/approve", (Store store, int b, string visitorId) => Decide(store, b, visitorId, "Approved"));
            api.MapPut("/api/buildings/{b:int}/visitors/{visitorId}/deny", (Store store, int b, string visitorId) => Decide(store, b, visitorId, "Denied"));
            api.MapPut("/api/buildings/{b:int}/visitors/{visitorId}/cancel", (Store store, int b, string visitorId) => Decide(store, b, visitorId, "Cancelled"));
            api.MapPut("/api/buildings/{b:int}/visitors/{visitorId}/check-in", (Store store, int b, string visitorId) => Check(store, b, visitorId, true));
            api.MapPut("/api/buildings/{b:int}/visitors/{visitorId}/check-out", (Store store, int b, string visitorId) => Check(store, b, visitorId, false));
        }

        private static JObject Visit(Store store, int buildingId, string visitId)
        {
            var visit = store.Find("Visitors", null, "Visit_Id", visitId);
            return visit != null && store.IsUnder(visit, buildingId) ? visit : null;
        }

        /// <summary>Copies the body's visitor details onto the visit; an error answer when they are missing or wrong.</summary>
        private static IResult Apply(JObject visit, JObject body)
        {
            if (body == null)
                return Api.BadRequest("A visit body is required");
            var (start, end) = (Api.Time(body["Visit_Start_Date"]), Api.Time(body["Visit_End_Date"]));
            if (string.IsNullOrWhiteSpace((string)body["Visitor_First_Name"]) || string.IsNullOrWhiteSpace((string)body["Visitor_Last_Name"]))
                return Api.BadRequest("Visitor_First_Name and Visitor_Last_Name are required");
            if (start == null || end == null)
                return Api.BadRequest("Visit_Start_Date and Visit_End_Date are required; times are ISO 8601");
            foreach (var name in new[] { "Visitor_First_Name", "Visitor_Last_Name", "Visitor_Email", "Visitor_Company", "Visit_Approval_Comments", "Visit_Arrival_Location" })
                visit[name] = (string)body[name];
            visit["Visit_Start_Date"] = start;
            visit["Visit_End_Date"] = end;
            return null;
        }

        /// <summary>Approves, denies or cancels a visit that is awaiting approval or approved.</summary>
        private static IResult Decide(Store store, int buildingId, string visitId, string status)
        {
            var visit = Visit(store, buildingId, visitId);
            if (visit == null)
                return Api.NotFound($"Visitor {visitId} in building {buildingId}");
            var current = (string)visit["Visit_Status"];
            if (current != "Awaiting approval" && current != "Approved")
                return Api.Conflict($"The visit is {current.ToLowerInvariant()}");
            visit["Visit_Status"] = status;
            return Api.NoContent();
        }

        private static IResult Check(Store store, int buildingId, string visitId, bool checkIn)
        {
            var visit = Visit(store, buildingId, visitId);
            if (visit == null)
                return Api.NotFound($"Visitor {visitId} in building {buildingId}");
            if (Inactive.Contains((string)visit["Visit_Status"]) || (string)visit["Visit_Status"] == "Awaiting approval")
                return Api.Conflict($"The visit is {((string)visit["Visit_Status"]).ToLowerInvariant()}");
            if ((bool?)visit["Visit_IsCheckedIn"] == checkIn)
                return Api.Conflict(checkIn ? "The visitor is already checked in" : "The visitor is not checked in");
            visit["Visit_IsCheckedIn"] = checkIn;
            visit["Visit_Status"] = checkIn ? "Checked in" : "Checked out";
            visit[checkIn ? "Visit_Checkin_Time" : "Visit_Checkout_Time"] = DateTime.UtcNow;
            return Api.NoContent();
        }
    }
}
