// Stands in for the building services API, room controls area: a space's AV (display, source,
// volume), blinds, lighting and temperature, read from and written to the space's record. A value
// set is read back; a space without the control answers 404, a value out of range 400.
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class RoomControlEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            const string spacePath = "/api/nodes/{n:int}/spaces/{s}/";
            api.MapGet(spacePath + "av", (HttpContext context, Store store, int n, string s) => Read<SpaceAVModel>(context, store, n, s, "Space_AV_Disp_Value", "AV"));
            api.MapGet(spacePath + "blinds", (HttpContext context, Store store, int n, string s) => Read<SpaceBlindsModel>(context, store, n, s, "Space_Blind_Value", "blinds"));
            api.MapGet(spacePath + "lighting", (HttpContext context, Store store, int n, string s) => Read<SpaceLightingModel>(context, store, n, s, "Space_Light_Value", "lighting"));
            api.MapGet(spacePath + "temperature", (HttpContext context, Store store, int n, string s) => Read<SpaceTemperatureModel>(context, store, n, s, "Space_Temp_SP", "temperature control"));

            api.MapPut(spacePath + "av/display", (HttpContext context, Store store, int n, string s) =>
                Write(context, store, n, s, "Space_AV_Disp_Value", "AV", (space, v) => v == 0 || v == 1 ? null : "The display value is 0 (off) or 1 (on)", true));
            api.MapPut(spacePath + "av/source", (HttpContext context, Store store, int n, string s) =>
                Write(context, store, n, s, "Space_AV_Source_Value", "AV", (space, v) =>
                    space.SelectTokens("Space_AV_Sources.Scenes[*].Value").Any(x => (string)x == v.ToString(System.Globalization.CultureInfo.InvariantCulture)) ? null : $"{v} is not one of the room's sources", true));
            api.MapPut(spacePath + "av/volume", (HttpContext context, Store store, int n, string s) =>
                Write(context, store, n, s, "Space_AV_Vol_Value", "AV", (space, v) => Percent(v), false));
            api.MapPut(spacePath + "blinds", (HttpContext context, Store store, int n, string s) =>
                Write(context, store, n, s, "Space_Blind_Value", "blinds", (space, v) => Percent(v), true));
            api.MapPut(spacePath + "lighting", (HttpContext context, Store store, int n, string s) =>
                Write(context, store, n, s, "Space_Light_Value", "lighting", (space, v) => Percent(v), true));
            api.MapPut(spacePath + "temperature", (HttpContext context, Store store, int n, string s) =>
                Write(context, store, n, s, "Space_Temp_SP", "temperature control", (space, v) =>
                {
                    var building = store.Items("Buildings").First(b => (int)b["Node_Id"] == store.BuildingOf((int)space["Node_Id"]));
                    var (low, high) = ((double?)building["Env_Temp_Lo"] ?? 15, (double?)building["Env_Temp_Hi"] ?? 35);
                    return v >= low && v <= high ? null : $"The setpoint must be from {low} to {high} °C";
                }, false));
        }

        private static IResult Read<T>(HttpContext context, Store store, int nodeId, string spaceId, string field, string control)
        {
            var space = BuildingEndpoints.Space(store, nodeId, spaceId);
            if (space == null)
                return Api.NotFound($"Space {spaceId} on node {nodeId}");
            return space[field] == null ? Api.NotFound($"The {control} of {space["Space_Name"]}") : Api.Ok<T>(context, space);
        }

        /// <summary>Sets the field from the body's Value after check gives no error (whole numbers only when whole is set).</summary>
        private static async Task<IResult> Write(HttpContext context, Store store, int nodeId, string spaceId, string field, string control, System.Func<JObject, double, string> check, bool whole)
        {
            var value = (await Api.BodyAsync(context))?["Value"];
            if (value == null || (value.Type != JTokenType.Integer && value.Type != JTokenType.Float) || (whole && (double)value % 1 != 0))
                return Api.BadRequest(whole ? "A body {\"Value\": n} with a whole number is required" : "A body {\"Value\": n} with a number is required");
            var space = BuildingEndpoints.Space(store, nodeId, spaceId);
            if (space == null)
                return Api.NotFound($"Space {spaceId} on node {nodeId}");
            if (space[field] == null)
                return Api.NotFound($"The {control} of {space["Space_Name"]}");
            var error = check(space, (double)value);
            if (error != null)
                return Api.BadRequest(error);
            space[field] = whole ? (JToken)(int)(double)value : (double)value;
            return Api.NoContent();
        }

        private static string Percent(double value) => value >= 0 && value <= 100 ? null : "The value must be from 0 to 100";
    }
}
