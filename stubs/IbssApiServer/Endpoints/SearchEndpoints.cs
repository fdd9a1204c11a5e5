// Stands in for the building services API, search area: where colleagues are booked (the bookings of the
// people whose email or name holds the search text, overlapping a time range). The people directory and the
// floor plans are in BuildingEndpoints.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class SearchEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/nodes/{n:int}/bookings/colleagues", (HttpContext context, Store store, int n, string search, string start, string end) =>
            {
                var (from, to) = (Api.Time(start), Api.Time(end));
                if (string.IsNullOrWhiteSpace(search) || from == null || to == null)
                    return Api.BadRequest("search, start and end are required; times are ISO 8601");
                if (!store.IsNode(n))
                    return Api.NotFound($"Node {n}");
                var text = search.Trim();
                return Api.Ok<BookingModel>(context, store.Items("Bookings", "Bookings").Where(b =>
                    store.IsUnder(b, n) && !Store.Same((string)b["Booking_Status"], "Cancelled")
                    && new[] { "Booking_Owner_Email", "Booking_Owner_Name" }.Any(f => ((string)b[f] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase))
                    && Api.Overlaps(b["Booking_Start"], b["Booking_End"], from.Value, to.Value)).OrderBy(b => Api.Time(b["Booking_Start"])));
            });
        }
    }
}
