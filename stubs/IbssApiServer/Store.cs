// Stands in for the building services API's data and the tenant sign-in service's sessions: the
// seed (seed.json, one top-level section per area) kept in memory as JSON, the node tree
// (organisation > buildings > floors > zones), the signed-in user and the tokens issued.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json.Linq;

namespace IbssApiServer
{
    public class Store
    {
        // "today 09:00", "today+1d 14:30", "now+90m", "now-2h": times relative to when the seed is
        // loaded, in UTC, so that the seeded bookings, tasks and visits stay current.
        private static readonly Regex RelativeTime = new Regex(@"^(today|now)((?:[+-]\d+[dhm])*)(?: (\d{1,2}):(\d{2}))?$");
        private static readonly Regex RelativeStep = new Regex(@"([+-]\d+)([dhm])");

        private readonly Dictionary<int, (int Parent, string Type)> _nodes = new Dictionary<int, (int, string)>();
        private int _nextId = 5000;

        public Store(string seedPath)
        {
            Data = JObject.Parse(File.ReadAllText(seedPath));
            ResolveTimes(Data, DateTime.UtcNow);
            var root = (int)Tenant["Organisation_Node_Id"];
            _nodes[root] = (0, "Organisation");
            foreach (JObject building in List("Buildings"))
            {
                _nodes[(int)building["Node_Id"]] = (root, "Building");
                foreach (JObject floor in building["Floors"] ?? new JArray())
                {
                    _nodes[(int)floor["Node_Id"]] = ((int)building["Node_Id"], "Floor");
                    foreach (JObject zone in floor["Zones"] ?? new JArray())
                        _nodes[(int)zone["Node_Id"]] = ((int)floor["Node_Id"], "Zone");
                }
            }
            SigningKey = RSA.Create(2048);
        }

        /// <summary>The whole seed as loaded and changed since.</summary>
        public JObject Data { get; }

        public JObject Tenant => (JObject)Data["Tenant"];

        public RSA SigningKey { get; }

        public string KeyId { get; } = "selrovik-stand-in";

        /// <summary>Sign-in state: authorization codes, issued tokens and refresh tokens, each with its grant.</summary>
        public Dictionary<string, JObject> Codes { get; } = new Dictionary<string, JObject>();
        public Dictionary<string, JObject> Tokens { get; } = new Dictionary<string, JObject>();
        public Dictionary<string, JObject> RefreshTokens { get; } = new Dictionary<string, JObject>();

        /// <summary>The items of an area's list: Data[area] when it is a list, else Data[area][name].</summary>
        public JArray List(string area, string name = null)
        {
            var section = name == null ? Data[area] : Data[area]?[name];
            return section as JArray ?? throw new InvalidOperationException($"seed.json has no list {area}{(name == null ? "" : "." + name)}");
        }

        public IEnumerable<JObject> Items(string area, string name = null) => List(area, name).Cast<JObject>();

        public JObject Find(string area, string name, string key, JToken value) =>
            Items(area, name).FirstOrDefault(x => JToken.DeepEquals(x[key], value) || Same((string)x[key], value.Type == JTokenType.String ? (string)value : null));

        public bool IsNode(int nodeId) => _nodes.ContainsKey(nodeId);

        public bool IsBuilding(int nodeId) => _nodes.TryGetValue(nodeId, out var node) && node.Type == "Building";

        /// <summary>The building the node lies in (itself if it is one), else 0.</summary>
        public int BuildingOf(int nodeId)
        {
            for (var id = nodeId; _nodes.ContainsKey(id); id = _nodes[id].Parent)
            {
                if (_nodes[id].Type == "Building")
                    return id;
            }
            return 0;
        }

        /// <summary>True when nodeId is ancestor or lies below it.</summary>
        public bool IsUnder(int nodeId, int ancestor)
        {
            for (var id = nodeId; _nodes.ContainsKey(id); id = _nodes[id].Parent)
            {
                if (id == ancestor)
                    return true;
            }
            return false;
        }

        public bool IsUnder(JToken item, int ancestor) => item?["Node_Id"] != null && IsUnder((int)item["Node_Id"], ancestor);

        /// <summary>The signed-in user's person record (SignIn.User names them by email).</summary>
        public JObject User => Find("People", null, "Email", (string)Data["SignIn"]["User"]);

        public bool IsUser(JToken email) => Same((string)email, (string)User["Email"]);

        public static bool Same(string a, string b) => a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        public int NextId() => ++_nextId;

        public static string NewSecret() => WebEncoders.Base64UrlEncode(RandomNumberGenerator.GetBytes(32));

        private static void ResolveTimes(JToken token, DateTime now)
        {
            foreach (var value in token.SelectTokens("..*").OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            {
                var match = RelativeTime.Match((string)value);
                if (!match.Success)
                    continue;
                var time = match.Groups[1].Value == "today" ? now.Date : now;
                foreach (Match step in RelativeStep.Matches(match.Groups[2].Value))
                {
                    var amount = int.Parse(step.Groups[1].Value, CultureInfo.InvariantCulture);
                    time = step.Groups[2].Value == "d" ? time.AddDays(amount) : step.Groups[2].Value == "h" ? time.AddHours(amount) : time.AddMinutes(amount);
                }
                if (match.Groups[3].Success)
                    time = time.Date.AddHours(int.Parse(match.Groups[3].Value)).AddMinutes(int.Parse(match.Groups[4].Value));
                value.Value = DateTime.SpecifyKind(new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerMinute), DateTimeKind.Utc);
            }
        }
    }
}
