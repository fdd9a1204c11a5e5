// Stands in for the building services API, lockers area: a building's locker banks, a bank's
// lockers and the lockers the user has claimed there; a free locker is claimed, the user's own one
// released or unlocked.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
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

            api.MapGet("/api/buildings/{b:int}/lockers/banks/{bankId}/lockers", (HttpContext context, Store store, int b, string bankId) =>
            {
                var bank = store.Items("Lockers", "Banks").FirstOrDefault(l => store.IsUnder(l, b) && Store.Same((string)l["LockerBankId"], bankId));
                return bank == null
                    ? Api.NotFound($"Locker bank {bankId} in building {b}")
                    : Api.Ok<LockerModel>(context, store.Items("Lockers", "Lockers").Where(l => Store.Same((string)l["LockerBankId"], bankId)));
            });

            api.MapPut("/api/buildings/{b:int}/lockers/{lockerId}/claim", (HttpContext context, Store store, int b, string lockerId) =>
            {
                var locker = Locker(store, b, lockerId);
                if (locker == null)
                    return Api.NotFound($"Locker {lockerId} in building {b}");
                if (store.IsUser(locker["Locker_Claimed_By"]))
                    return Api.NoContent();
                if (locker["Locker_Claimed_By"]?.Type == JTokenType.String)
                    return Api.Conflict($"Locker {locker["Locker_Name"]} is claimed by someone else");
                locker["Locker_Claimed_By"] = Api.User(context)["Email"];
                return Api.NoContent();
            });

            api.MapDelete("/api/buildings/{b:int}/lockers/{lockerId}/claim", (Store store, int b, string lockerId) =>
            {
                var locker = Locker(store, b, lockerId);
                if (locker == null || !store.IsUser(locker["Locker_Claimed_By"]))
                    return Api.NotFound($"Your locker {lockerId} in building {b}");
                locker["Locker_Claimed_By"] = null;
                return Api.NoContent();
            });

            api.MapPost("/api/buildings/{b:int}/lockers/{lockerId}/unlock", (Store store, int b, string lockerId) =>
            {
                var locker = Locker(store, b, lockerId);
                if (locker == null || !store.IsUser(locker["Locker_Claimed_By"]))
                    return Api.NotFound($"Your locker {lockerId} in building {b}");
                locker["Locker_Unlocked"] = DateTime.UtcNow;
                return Api.NoContent();
            });
        }

        private static JObject Locker(Store store, int buildingId, string lockerId) =>
            store.Items("Lockers", "Lockers").FirstOrDefault(l => store.IsUnder(l, buildingId) && Store.Same((string)l["Locker_Id"], lockerId));
    }
}
