// Stands in for the building services API, bookings area: the user's bookings and what's next,
// bookings made for others, every booking of a node or of a space, making, amending and cancelling
// a booking (a cancelled booking is gone, with its equipment, and its open tasks are cancelled) and
// the equipment booked with a booking.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class BookingEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/nodes/{n:int}/bookings/mine", (HttpContext context, Store store, int n) =>
                store.IsNode(n) ? Api.Ok<BookingModel>(context, Mine(store, n).OrderBy(b => Api.Time(b["Booking_Start"]))) : Api.NotFound($"Node {n}"));

            api.MapGet("/api/nodes/{n:int}/whats-next", (HttpContext context, Store store, int n) =>
            {
                if (!store.IsNode(n))
                    return Api.NotFound($"Node {n}");
                var now = DateTime.UtcNow;
                return Api.Ok<BookingModel>(context, Mine(store, n).Where(b => Api.Time(b["Booking_End"]) > now).OrderBy(b => Api.Time(b["Booking_Start"])).Take(5));
            });

            // Bookings that username made for someone else, overlapping start to end, of the status if given.
            api.MapGet("/api/nodes/{n:int}/bookings/for-others", (HttpContext context, Store store, int n, string username, string start, string end, string status) =>
            {
                var (from, to) = (Api.Time(start), Api.Time(end));
                if (string.IsNullOrWhiteSpace(username) || from == null || to == null)
                    return Api.BadRequest("username, start and end are required; times are ISO 8601");
                if (!store.IsNode(n))
                    return Api.NotFound($"Node {n}");
                return Api.Ok<BookingModel>(context, store.Items("Bookings", "Bookings").Where(b =>
                    store.IsUnder(b, n) && Store.Same((string)b["CreatedBy"], username) && !Store.Same((string)b["Booking_Owner_Email"], username)
                    && Api.Overlaps(b["Booking_Start"], b["Booking_End"], from.Value, to.Value)
                    && (status == null || Store.Same((string)b["Booking_Status"], status))).OrderBy(b => Api.Time(b["Booking_Start"])));
            });

            // Body: Space_Id, Booking_Name, Booking_Start, Booking_End and optionally Booking_All_Day,
            // Booking_IsPrivate, Booking_Party_Count, Booking_Parties and Booking_Parties_Visitors (lists of
            // people) and Booking_Owner_Email (booking for someone else).
            api.MapPost("/api/nodes/{n:int}/bookings", async (HttpContext context, Store store, int n) =>
            {
                var body = await Api.BodyAsync(context);
                if (body == null)
                    return Api.BadRequest("A booking body is required");
                var space = BuildingEndpoints.Space(store, n, (string)body["Space_Id"]);
                if (space == null)
                    return Api.NotFound($"Space {body["Space_Id"]} on node {n}");
                var (start, end) = (Api.Time(body["Booking_Start"]), Api.Time(body["Booking_End"]));
                if (start == null || end == null || end <= start)
                    return Api.BadRequest("Booking_Start and Booking_End are required, the end after the start");
                if (store.Items("Bookings", "Bookings").Any(b => Store.Same((string)b["Space_Id"], (string)space["Space_Id"]) && Api.Overlaps(b["Booking_Start"], b["Booking_End"], start.Value, end.Value)))
                    return Api.Conflict($"{space["Space_Name"]} is already booked at that time");
                var user = Api.User(context);
                var owner = body["Booking_Owner_Email"] == null ? user : store.Find("People", null, "Email", body["Booking_Owner_Email"]);
                if (owner == null)
                    return Api.NotFound($"Person {body["Booking_Owner_Email"]}");

                var booking = new JObject
                {
                    ["Booking_Id"] = $"B-{store.NextId()}",
                    ["Booking_Name"] = (string)body["Booking_Name"] ?? (string)space["Space_Name"],
                    ["Booking_Start"] = start,
                    ["Booking_End"] = end,
                    ["Booking_All_Day"] = (int?)body["Booking_All_Day"] ?? 0,
                    ["Booking_IsPrivate"] = (int?)body["Booking_IsPrivate"] ?? 0,
                    ["Booking_IsCheckedIn"] = false,
                    ["Booking_Status"] = "New",
                    ["Booking_Party_Count"] = (int?)body["Booking_Party_Count"] ?? 1,
                    ["Booking_Owner_Id"] = owner["Id"],
                    ["Booking_Owner_Email"] = owner["Email"],
                    ["Booking_Owner_Name"] = owner["DisplayName"],
                    ["CreatedBy"] = user["Email"],
                    ["Node_Id"] = space["Node_Id"],
                    ["Space_Id"] = space["Space_Id"],
                    ["Booking_Parties"] = body["Booking_Parties"],
                    ["Booking_Parties_Visitors"] = body["Booking_Parties_Visitors"]
                };
                store.List("Bookings", "Bookings").Add(booking);
                return Api.Json(context, booking.ToObject<BookingModel>(), StatusCodes.Status201Created);
            });

            api.MapDelete("/api/buildings/{b:int}/bookings/{bookingId}", (HttpContext context, Store store, int b, string bookingId) =>
            {
                var booking = Booking(store, b, bookingId);
                if (booking == null)
                    return Api.NotFound($"Booking {bookingId} in building {b}");
                if (!store.IsUser(booking["Booking_Owner_Email"]) && !store.IsUser(booking["CreatedBy"]))
                    return Api.Error(StatusCodes.Status403Forbidden, "Only the booking's owner or the one who made it may cancel it");
                booking.Remove();
                foreach (var party in store.Items("Bookings", "Equipment").Where(p => Store.Same((string)p["Booking_Id"], bookingId)).ToList())
                    party.Remove();
                foreach (var task in store.Items("Tasks").Where(t => Store.Same((string)t["Booking_Id"], bookingId) && TaskEndpoints.IsOpen(t)))
                    task["Task_Status"] = "Cancelled";
                return Api.NoContent();
            });

            // Every booking under the node overlapping start to end, of the status if given.
            api.MapGet("/api/nodes/{n:int}/bookings", (HttpContext context, Store store, int n, string start, string end, string status) =>
            {
                var (from, to) = (Api.Time(start), Api.Time(end));
                if (from == null || to == null)
                    return Api.BadRequest("start and end are required; times are ISO 8601");
                if (!store.IsNode(n))
                    return Api.NotFound($"Node {n}");
                return Api.Ok<BookingModel>(context, store.Items("Bookings", "Bookings").Where(b => store.IsUnder(b, n)
                    && Api.Overlaps(b["Booking_Start"], b["Booking_End"], from.Value, to.Value)
                    && (status == null || Store.Same((string)b["Booking_Status"], status))).OrderBy(b => Api.Time(b["Booking_Start"])));
            });

            api.MapGet("/api/nodes/{n:int}/bookings/{bookingId}", (HttpContext context, Store store, int n, string bookingId) =>
            {
                var booking = Booking(store, n, bookingId);
                return booking == null ? Api.NotFound($"Booking {bookingId} on node {n}") : Api.Ok<BookingModel>(context, booking);
            });

            // Amends a booking: Booking_Name, Booking_Start, Booking_End and optionally Booking_All_Day,
            // Booking_IsPrivate, Booking_Party_Count, Booking_Parties and Booking_Parties_Visitors. The new times may
            // not overlap another booking of the space.
            api.MapPut("/api/nodes/{n:int}/bookings/{bookingId}", async (HttpContext context, Store store, int n, string bookingId) =>
            {
                var body = await Api.BodyAsync(context);
                var booking = Booking(store, n, bookingId);
                if (booking == null)
                    return Api.NotFound($"Booking {bookingId} on node {n}");
                if (body == null)
                    return Api.BadRequest("A booking body is required");
                if (!store.IsUser(booking["Booking_Owner_Email"]) && !store.IsUser(booking["CreatedBy"]))
                    return Api.Error(StatusCodes.Status403Forbidden, "Only the booking's owner or the one who made it may amend it");
                var (start, end) = (Api.Time(body["Booking_Start"]), Api.Time(body["Booking_End"]));
                if (start == null || end == null || end <= start)
                    return Api.BadRequest("Booking_Start and Booking_End are required, the end after the start");
                if (store.Items("Bookings", "Bookings").Any(b => b != booking && Store.Same((string)b["Space_Id"], (string)booking["Space_Id"]) && Api.Overlaps(b["Booking_Start"], b["Booking_End"], start.Value, end.Value)))
                    return Api.Conflict("The space is already booked at that time");
                booking["Booking_Name"] = (string)body["Booking_Name"] ?? (string)booking["Booking_Name"];
                booking["Booking_Start"] = start;
                booking["Booking_End"] = end;
                foreach (var field in new[] { "Booking_All_Day", "Booking_IsPrivate", "Booking_Party_Count" })
                    if (body[field] != null && body[field].Type != JTokenType.Null)
                        booking[field] = (int)body[field];
                foreach (var field in new[] { "Booking_Parties", "Booking_Parties_Visitors" })
                    if (body[field] != null && body[field].Type != JTokenType.Null)
                        booking[field] = body[field];
                booking["Booking_Status"] = "Amended";
                return Api.Ok<BookingModel>(context, booking);
            });

            api.MapGet("/api/nodes/{n:int}/spaces/{s}/bookings", (HttpContext context, Store store, int n, string s, string start, string end) =>
            {
                var (from, to) = (Api.Time(start), Api.Time(end));
                if (from == null || to == null)
                    return Api.BadRequest("start and end are required; times are ISO 8601");
                if (BuildingEndpoints.Space(store, n, s) == null)
                    return Api.NotFound($"Space {s} on node {n}");
                return Api.Ok<BookingModel>(context, store.Items("Bookings", "Bookings").Where(b => Store.Same((string)b["Space_Id"], s)
                    && Api.Overlaps(b["Booking_Start"], b["Booking_End"], from.Value, to.Value)).OrderBy(b => Api.Time(b["Booking_Start"])));
            });

            api.MapGet("/api/buildings/{b:int}/bookings/{bookingId}/equipment", (HttpContext context, Store store, int b, string bookingId) =>
                Booking(store, b, bookingId) == null
                    ? Api.NotFound($"Booking {bookingId} in building {b}")
                    : Api.Ok<BookingPartyModel>(context, store.Items("Bookings", "Equipment").Where(p => Store.Same((string)p["Booking_Id"], bookingId))));

            api.MapPost("/api/nodes/{n:int}/bookings/{bookingId}/equipment", async (HttpContext context, Store store, int n, string bookingId) =>
            {
                var body = await Api.BodyAsync(context);
                if (body?["Equip_Id"] == null)
                    return Api.BadRequest("A body with Equip_Id is required");
                var booking = Booking(store, n, bookingId);
                if (booking == null)
                    return Api.NotFound($"Booking {bookingId} on node {n}");
                var equipment = store.Find("Equipment", null, "Equip_Id", (string)body["Equip_Id"]);
                if (equipment == null || store.BuildingOf((int)equipment["Node_Id"]) != store.BuildingOf((int)booking["Node_Id"]))
                    return Api.NotFound($"Equipment {body["Equip_Id"]} in the booking's building");
                var (start, end) = (Api.Time(body["Booking_Start"]) ?? Api.Time(booking["Booking_Start"]), Api.Time(body["Booking_End"]) ?? Api.Time(booking["Booking_End"]));
                if (end <= start)
                    return Api.BadRequest("Booking_End must be after Booking_Start");
                if ((int?)equipment["Meta_Bookable"] != 1)
                    return Api.Conflict($"{equipment["Equip_Name"]} cannot be booked");
                if (EquipmentEndpoints.IsBooked(store, (string)equipment["Equip_Id"], start.Value, end.Value))
                    return Api.Conflict($"{equipment["Equip_Name"]} is already booked at that time");
                store.List("Bookings", "Equipment").Add(new JObject
                {
                    ["Booking_Id"] = booking["Booking_Id"],
                    ["Booking_Resource_Id"] = equipment["Equip_Id"],
                    ["Booking_Start"] = start,
                    ["Booking_End"] = end
                });
                return Api.Json(context, new { Booking_Id = (string)booking["Booking_Id"], Equip_Id = (string)equipment["Equip_Id"] }, StatusCodes.Status201Created);
            });

            api.MapDelete("/api/nodes/{n:int}/bookings/{bookingId}/equipment/{equipId}", (Store store, int n, string bookingId, string equipId) =>
            {
                if (Booking(store, n, bookingId) == null)
                    return Api.NotFound($"Booking {bookingId} on node {n}");
                var party = store.Items("Bookings", "Equipment").FirstOrDefault(p => Store.Same((string)p["Booking_Id"], bookingId) && Store.Same((string)p["Booking_Resource_Id"], equipId));
                if (party == null)
                    return Api.NotFound($"Equipment {equipId} on booking {bookingId}");
                party.Remove();
                return Api.NoContent();
            });
        }

        /// <summary>The booking when it lies under the node, else null.</summary>
        public static JObject Booking(Store store, int nodeId, string bookingId)
        {
            var booking = store.Find("Bookings", "Bookings", "Booking_Id", bookingId ?? "");
            return booking != null && store.IsUnder(booking, nodeId) ? booking : null;
        }

        private static System.Collections.Generic.IEnumerable<JObject> Mine(Store store, int nodeId) =>
            store.Items("Bookings", "Bookings").Where(b => store.IsUnder(b, nodeId) && store.IsUser(b["Booking_Owner_Email"]));
    }
}
