// Stands in for the building services API, tenant area: heartbeat, supported version, the token
// check behind TestLogin/Login, the tenant's identity providers and the user's rights per building.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using ZallaRa.Models;

namespace IbssApiServer.Endpoints
{
    public static class TenantEndpoints
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("/api/heartbeat", (HttpContext context, Store store) =>
            {
                var heartbeat = (JObject)store.Tenant["Heartbeat"].DeepClone();
                heartbeat["Time"] = DateTime.UtcNow;
                return Api.Json(context, heartbeat);
            }).AllowAnonymous();

            // An app older than the platform's minimum version gets 426 Upgrade Required.
            api.MapGet("/api/version", (HttpContext context, Store store, string app, string platform) =>
            {
                if (!Version.TryParse(app, out var version) || !int.TryParse(platform, out var platformNumber))
                    return Api.BadRequest("app must be a version such as 1.2.3 and platform a number");
                var supported = (JObject)store.Tenant["SupportedVersion"];
                var minimum = Version.Parse((string)(supported[platformNumber == 0 ? "iOS" : "Android"] ?? "0.0"));
                if (version < minimum)
                    return Api.Error(StatusCodes.Status426UpgradeRequired, $"Version {version} is no longer supported; please update to {minimum} or later");
                return Api.Json(context, new { Supported = true, MinimumVersion = minimum.ToString() });
            }).AllowAnonymous();

            api.MapGet("/api/auth/check", (HttpContext context) =>
            {
                var user = Api.User(context);
                return Api.Json(context, new { Username = (string)user["Email"], DisplayName = (string)user["DisplayName"] });
            });

            // The providers' tenant domain is this server (host:port), which serves the OIDC endpoints.
            api.MapGet("/api/identity-providers", (HttpContext context, Store store) =>
            {
                var providers = new JArray();
                foreach (JObject provider in store.List("SignIn", "IdentityProviders"))
                {
                    var answer = (JObject)provider.DeepClone();
                    answer["TenantDomain"] = context.Request.Host.Value;
                    providers.Add(answer);
                }
                return Api.Ok<IdentityProviderModel>(context, providers.Children<JObject>());
            }).AllowAnonymous();

            api.MapGet("/api/buildings/{b:int}/rights", (HttpContext context, Store store, int b) =>
            {
                if (!store.IsNode(b))
                    return Api.NotFound($"Building {b}");
                var rights = store.Find("Rights", null, "Node_Id", b) ?? new JObject { ["Roamer"] = new JObject() };
                var model = rights.ToObject<AppRightsModel>();
                model.Roamer ??= new AppRightsGroupModel();
                // Every area is a list, empty where the user has no rights.
                foreach (var area in typeof(AppRightsGroupModel).GetProperties())
                {
                    if (area.GetValue(model.Roamer) == null)
                        area.SetValue(model.Roamer, new System.Collections.Generic.List<string>());
                }
                return Api.Json(context, model);
            });
        }
    }
}
