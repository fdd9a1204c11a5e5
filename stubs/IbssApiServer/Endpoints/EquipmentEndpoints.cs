// Stands in for the building services API, equipment area: a building's equipment, equipment free to
// book in a building for a type and time, one piece of equipment, and the user's favourite equipment.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class EquipmentEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/buildings/{b:int}/equipment/available", (HttpContext context, Store store, int b, string type, string start, string end) =>
            {
                var (from, to) = (Api.Time(start), Api.Time(end));
                if (from == null || to == null || to <= from)
                    return Api.BadRequest("start and end are required (ISO 8601), the end after the start");
                if (!store.IsBuilding(b))
                    return Api.NotFound($"Building {b}");
                return Api.Ok<EquipmentModel>(context, store.Items("Equipment").Where(e => store.IsUnder(e, b) && (int?)e["Meta_Bookable"] == 1
                    && (string.IsNullOrEmpty(type) || Store.Same((string)e["Equip_Type"], type)) && !IsBooked(store, (string)e["Equip_Id"], from.Value, to.Value)));
            });

            api.MapGet("/api/nodes/{n:int}/equipment", (HttpContext context, Store store, int n) =>
                store.IsNode(n) ? Api.Ok<EquipmentModel>(context, store.Items("Equipment").Where(e => store.IsUnder(e, n))) : Api.NotFound($"Node {n}"));

            api.MapGet("/api/nodes/{n:int}/equipment/{equipId}", (HttpContext context, Store store, int n, string equipId) =>
            {
                var equipment = store.Find("Equipment", null, "Equip_Id", equipId);
                return equipment != null && store.IsUnder(equipment, n) ? Api.Ok<EquipmentModel>(context, equipment) : Api.NotFound($"Equipment {equipId} on node {n}");
            });

            api.MapPut("/api/buildings/{b:int}/equipment/{equipId}/favourite", (Store store, int b, string equipId) => SetFavourite(store, b, equipId, true));
            api.MapDelete("/api/buildings/{b:int}/equipment/{equipId}/favourite", (Store store, int b, string equipId) => SetFavourite(store, b, equipId, false));
        }

        /// <summary>True when a booking holds the equipment at some time from start to end.</summary>
        public static bool IsBooked(Store store, string equipId, DateTime start, DateTime end) =>
            store.Items("Bookings", "Equipment").Any(p => Store.Same((string)p["Booking_Resource_Id"], equipId) && Api.Overlaps(p["Booking_Start"], p["Booking_End"], start, end));

        private static IResult SetFavourite(Store store, int buildingId, string equipId, bool favourite)
        {
            var equipment = store.Find("Equipment", null, "Equip_Id", equipId);
            if (equipment == null || !store.IsUnder(equipment, buildingId))
                return Api.NotFound($"Equipment {equipId} in building {buildingId}");
            equipment["Equip_IsFavourite"] = favourite;
            return Api.NoContent();
        }
    }
}
