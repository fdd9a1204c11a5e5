// Stands in for the building services API: the answers it writes. Bodies are JSON written with
// Newtonsoft.Json through the client's own ZallaRa.Models types, so the shapes are the ones
// IBSSAPIService reads; an error is a status with {"Message": "..."}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IbssApiServer
{
    public static class Api
    {
        private const string UrlKey = "{server}";

        /// <summary>The record as the model T the client reads it into.</summary>
        public static IResult Ok<T>(HttpContext context, JObject record) => Json(context, record.ToObject<T>());

        public static IResult Ok<T>(HttpContext context, IEnumerable<JObject> records) => Json(context, records.Select(r => r.ToObject<T>()).ToList());

        /// <summary>"{server}" in a string stands for the tenant's address on this server, e.g. for image and map URLs.</summary>
        public static IResult Json(HttpContext context, object value, int status = StatusCodes.Status200OK)
        {
            var json = JsonConvert.SerializeObject(value).Replace(UrlKey, TenantUrl(context));
            return Results.Content(json, "application/json", null, status);
        }

        public static IResult Error(int status, string message) =>
            Results.Content(JsonConvert.SerializeObject(new { Message = message }), "application/json", null, status);

        public static IResult NotFound(string what) => Error(StatusCodes.Status404NotFound, $"{what} not found");

        public static IResult BadRequest(string message) => Error(StatusCodes.Status400BadRequest, message);

        public static IResult Conflict(string message) => Error(StatusCodes.Status409Conflict, message);

        public static IResult NoContent() => Results.StatusCode(StatusCodes.Status204NoContent);

        /// <summary>The request's JSON object body, or null when it is missing or not an object.</summary>
        public static async Task<JObject> BodyAsync(HttpContext context)
        {
            using var reader = new StreamReader(context.Request.Body);
            var text = await reader.ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>The signed-in user's person record, set by the API's token check.</summary>
        public static JObject User(HttpContext context) => (JObject)context.Items["User"];

        /// <summary>An ISO 8601 time taken to UTC, or null when it is missing or not a time.</summary>
        public static DateTime? Time(string value) =>
            DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time) ? time : (DateTime?)null;

        public static DateTime? Time(JToken value) => value == null ? null : value.Type == JTokenType.Date ? ((DateTime)value).ToUniversalTime() : Time((string)value);

        public static bool Overlaps(JToken start, JToken end, DateTime from, DateTime to) =>
            Time(start) < to && Time(end) > from;

        public static string ServerUrl(HttpContext context) => $"{context.Request.Scheme}://{context.Request.Host}";

        public static string TenantUrl(HttpContext context) => $"{ServerUrl(context)}/{context.Request.RouteValues["code"]}";
    }
}
