// Stands in for the building services API, visitors area: the user's visitors in a building
// (active, or cancelled and denied), one visit, and checking a visitor in and out.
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

            api.MapGet("/api/buildings/{b:int}/visitors/{visitorId}", (HttpContext context, Store store, int b, string visitorId) =>
            {
                var visit = Visit(store, b, visitorId);
                return visit == null ? Api.NotFound($"Visitor {visitorId} in building {b}") : Api.Ok<VisitModel>(context, visit);
            });

            api.MapPut("/api/buildings/{b:int}/visitors/{visitorId}/check-in", (Store store, int b, string visitorId) => Check(store, b, visitorId, true));
            api.MapPut("/api/buildings/{b:int}/visitors/{visitorId}/check-out", (Store store, int b, string visitorId) => Check(store, b, visitorId, false));
        }

        private static JObject Visit(Store store, int buildingId, string visitId)
        {
            var visit = store.Find("Visitors", null, "Visit_Id", visitId);
            return visit != null && store.IsUnder(visit, buildingId) ? visit : null;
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
