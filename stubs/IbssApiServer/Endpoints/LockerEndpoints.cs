// Stands in for the building services API, lockers area: a building's locker banks and the
// lockers the user has claimed there.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class LockerEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/buildings/{b:int}/lockers/banks", (HttpContext context, Store store, int b) =>
                store.IsBuilding(b) ? Api.Ok<LockerBankModel>(context, store.Items("Lockers", "Banks").Where(l => store.IsUnder(l, b))) : Api.NotFound($"Building {b}"));

            api.MapGet("/api/buildings/{b:int}/lockers/claimed", (HttpContext context, Store store, int b) =>
                store.IsBuilding(b)
                    ? Api.Ok<LockerModel>(context, store.Items("Lockers", "Lockers").Where(l => store.IsUnder(l, b) && store.IsUser(l["Locker_Claimed_By"])))
                    : Api.NotFound($"Building {b}"));
        }
    }
}
