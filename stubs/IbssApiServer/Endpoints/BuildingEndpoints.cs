// Stands in for the building services API, buildings area: the organisation's buildings (with
// floors and zones), spaces, space information, environmental zones, KPI values, the people
// directory and the floor plans (an SVG drawn from the floor's spaces, equipment and zones, each
// element's id being the space's, equipment's or "zone-" + zone's id).
using System;
using System.Linq;
using System.Security;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class BuildingEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/nodes", (HttpContext context, Store store) => Api.Ok<BuildingModel>(context, store.Items("Buildings")));

            api.MapGet("/api/nodes/{n:int}/spaces", (HttpContext context, Store store, int n) =>
                store.IsNode(n) ? Api.Ok<SpaceModel>(context, store.Items("Spaces", "Spaces").Where(s => store.IsUnder(s, n))) : Api.NotFound($"Node {n}"));

            api.MapGet("/api/nodes/{n:int}/spaces/{s}/info", (HttpContext context, Store store, int n, string s) =>
            {
                if (Space(store, n, s) == null)
                    return Api.NotFound($"Space {s} on node {n}");
                var now = DateTime.UtcNow;
                return Api.Ok<SpaceInformationModel>(context, store.Items("Spaces", "Information")
                    .Where(i => Store.Same((string)i["Space_Id"], s) && Api.Time(i["Available_From"]) <= now && Api.Time(i["Expiry_Date"]) > now));
            });

            api.MapGet("/api/buildings/{b:int}/env-zones/{zoneId:int}", (HttpContext context, Store store, int b, int zoneId) =>
            {
                var zone = store.Find("Spaces", "EnvZones", "Node_Id", zoneId);
                return zone != null && store.IsUnder(zoneId, b) ? Api.Ok<EnvZoneDataModel>(context, zone) : Api.NotFound($"Zone {zoneId} in building {b}");
            });

            api.MapGet("/api/buildings/{b:int}/kpis/values", (HttpContext context, Store store, int b) =>
                store.IsBuilding(b) ? Api.Ok<BuildingKPIRefreshModel>(context, store.Items("KPIs").Where(k => (int)k["Node_Id"] == b)) : Api.NotFound($"Building {b}"));

            api.MapGet("/api/users", (HttpContext context, Store store, string search) =>
            {
                if (string.IsNullOrWhiteSpace(search))
                    return Api.BadRequest("search is required");
                return Api.Ok<PersonModel>(context, store.Items("People").Where(p =>
                    new[] { "Email", "FirstName", "LastName", "DisplayName" }.Any(f => ((string)p[f] ?? "").Contains(search.Trim(), StringComparison.OrdinalIgnoreCase))));
            });

            api.MapGet("/maps/{floor:int}.svg", (Store store, int floor) =>
            {
                var plan = store.Items("Buildings").SelectMany(b => b["Floors"]).FirstOrDefault(f => (int)f["Node_Id"] == floor);
                return plan == null ? Api.NotFound($"Floor {floor}") : Results.Text(FloorPlan(store, (JObject)plan), "image/svg+xml");
            }).AllowAnonymous();
        }

        /// <summary>The space when it lies under the node, else null.</summary>
        public static JObject Space(Store store, int nodeId, string spaceId)
        {
            var space = store.Find("Spaces", "Spaces", "Space_Id", spaceId ?? "");
            return space != null && store.IsUnder(space, nodeId) ? space : null;
        }

        private static string FloorPlan(Store store, JObject floor)
        {
            var floorId = (int)floor["Node_Id"];
            var spaces = store.Items("Spaces", "Spaces").Where(s => store.IsUnder(s, floorId)).ToList();
            var zones = (floor["Zones"] ?? new JArray()).ToList();
            var rows = (spaces.Count + 3) / 4;
            var width = 4 * 120 + 10;
            var height = rows * 90 + 10 + (zones.Count > 0 ? 40 : 0);
            var svg = new StringBuilder($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{width}\" height=\"{height}\" viewBox=\"0 0 {width} {height}\">");
            svg.Append($"<g id=\"Floor\"><rect x=\"0\" y=\"0\" width=\"{width}\" height=\"{height}\" fill=\"#f5f5f5\" stroke=\"#808080\"/><text x=\"5\" y=\"{height - 5}\" font-size=\"9\">{Escape(floor["Node_Name"])}</text></g>");

            svg.Append("<g id=\"Spaces\">");
            for (var i = 0; i < spaces.Count; i++)
            {
                var (x, y) = (10 + i % 4 * 120, 10 + i / 4 * 90);
                svg.Append($"<rect id=\"{Escape(spaces[i]["Space_Id"])}\" x=\"{x}\" y=\"{y}\" width=\"110\" height=\"80\" fill=\"#dce8f5\" stroke=\"#3c6496\"/>");
                svg.Append($"<text x=\"{x + 5}\" y=\"{y + 15}\" font-size=\"10\">{Escape(spaces[i]["Space_Name"])}</text>");
            }
            svg.Append("</g><g id=\"Equipment\">");
            foreach (var equipment in store.Items("Equipment"))
            {
                var i = spaces.FindIndex(s => Store.Same((string)s["Space_Id"], (string)equipment["Space_Id"]));
                if (i >= 0)
                    svg.Append($"<circle id=\"{Escape(equipment["Equip_Id"])}\" cx=\"{10 + i % 4 * 120 + 100}\" cy=\"{10 + i / 4 * 90 + 70}\" r=\"5\" fill=\"#e07b00\"/>");
            }
            svg.Append("</g><g id=\"Zones\">");
            for (var i = 0; i < zones.Count; i++)
            {
                var (x, y) = (10 + i * 120, rows * 90 + 30);
                svg.Append($"<g id=\"zone-{zones[i]["Node_Id"]}\"><text x=\"{x}\" y=\"{y}\" font-size=\"10\">{Escape(zones[i]["Node_Name"])}</text>");
                svg.Append($"<text x=\"{x + 60}\" y=\"{y}\" font-size=\"10\" data-text=\"Env_Temperature\">-</text></g>");
            }
            return svg.Append("</g></svg>").ToString();
        }

        private static string Escape(JToken value) => SecurityElement.Escape((string)value ?? "");
    }
}
