// Stands in for the building services API, notifications area: a building's current
// notifications, newest first; the Building and Safety ones are its announcements. Also the
// building's KPIs (their names, units and ranges; the values are under kpis/values).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class NotificationEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/buildings/{b:int}/notifications", (HttpContext context, Store store, int b) =>
            {
                if (!store.IsBuilding(b))
                    return Api.NotFound($"Building {b}");
                var now = DateTime.UtcNow;
                return Api.Ok<NotificationModel>(context, store.Items("Notifications")
                    .Where(x => store.IsUnder(x, b) && Api.Time(x["Available_From"]) <= now && Api.Time(x["Expiry_Date"]) > now)
                    .OrderByDescending(x => Api.Time(x["Available_From"])));
            });

            api.MapGet("/api/buildings/{b:int}/kpis", (HttpContext context, Store store, int b) =>
                store.IsBuilding(b) ? Api.Ok<BuildingKPIModel>(context, store.Items("KPIs").Where(k => (int)k["Node_Id"] == b)) : Api.NotFound($"Building {b}"));
        }
    }
}
