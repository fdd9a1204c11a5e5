// Stands in for the tenant's sign-in service (an Okta-type OpenID Connect provider) at the
// server's root: discovery, keys, authorize (signs in the seeded user at once), token
// (authorization_code with PKCE, refresh_token), userinfo and end-session. Tokens are RS256 JWTs;
// the API accepts only the ones issued here, until they expire or their session ends.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IbssApiServer.Endpoints
{
    public static class SignInEndpoints
    {
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapGet("/.well-known/openid-configuration", (HttpContext context) =>
            {
                var issuer = Api.ServerUrl(context);
                return Results.Json(new
                {
                    issuer,
                    authorization_endpoint = issuer + "/oauth2/v1/authorize",
                    token_endpoint = issuer + "/oauth2/v1/token",
                    userinfo_endpoint = issuer + "/oauth2/v1/userinfo",
                    jwks_uri = issuer + "/oauth2/v1/keys",
                    end_session_endpoint = issuer + "/oauth2/v1/logout",
                    response_types_supported = new[] { "code" },
                    response_modes_supported = new[] { "query" },
                    grant_types_supported = new[] { "authorization_code", "refresh_token" },
                    subject_types_supported = new[] { "public" },
                    id_token_signing_alg_values_supported = new[] { "RS256" },
                    scopes_supported = new[] { "openid", "profile", "email", "offline_access" },
                    token_endpoint_auth_methods_supported = new[] { "none" },
                    code_challenge_methods_supported = new[] { "S256", "plain" },
                    claims_supported = new[] { "iss", "sub", "aud", "iat", "exp", "nonce", "name", "email", "given_name", "family_name", "preferred_username" }
                });
            });

            app.MapGet("/oauth2/v1/keys", (Store store) =>
            {
                var key = store.SigningKey.ExportParameters(false);
                return Results.Json(new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = store.KeyId, n = WebEncoders.Base64UrlEncode(key.Modulus), e = WebEncoders.Base64UrlEncode(key.Exponent) } } });
            });

            app.MapGet("/oauth2/v1/authorize", Authorize);
            app.MapPost("/oauth2/v1/token", Token);
            app.MapMethods("/oauth2/v1/userinfo", new[] { "GET", "POST" }, UserInfo);
            app.MapGet("/oauth2/v1/logout", Logout);
        }

        /// <summary>The user's person record when the bearer token was issued here and is still valid, else null.</summary>
        public static JObject UserOf(Store store, HttpContext context)
        {
            var header = (string)context.Request.Headers.Authorization;
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return null;
            if (!store.Tokens.TryGetValue(header.Substring(7).Trim(), out var grant) || (DateTime)grant["Expires"] <= DateTime.UtcNow)
                return null;
            return store.Find("People", null, "Email", grant["User"]);
        }

        private static IResult Authorize(HttpContext context, Store store)
        {
            var q = context.Request.Query;
            var client = Client(store, q["client_id"]);
            if (client == null)
                return Results.BadRequest("Unknown client_id");
            string redirectUri = q["redirect_uri"];
            if (!client["RedirectUris"].Values<string>().Contains(redirectUri))
                return Results.BadRequest("redirect_uri is not registered for this client");

            string error = null;
            if (q["response_type"] != "code")
                error = "unsupported_response_type";
            else if (!((string)q["scope"] ?? "").Split(' ').Contains("openid") || string.IsNullOrEmpty(q["code_challenge"]))
                error = "invalid_request";
            if (error != null)
                return Results.Redirect(QueryHelpers.AddQueryString(redirectUri, new System.Collections.Generic.Dictionary<string, string> { ["error"] = error, ["state"] = q["state"] }));

            var code = Store.NewSecret();
            store.Codes[code] = new JObject
            {
                ["ClientId"] = (string)client["ClientId"],
                ["RedirectUri"] = redirectUri,
                ["Scope"] = (string)q["scope"],
                ["Nonce"] = (string)q["nonce"],
                ["Challenge"] = (string)q["code_challenge"],
                ["Method"] = (string)q["code_challenge_method"] ?? "plain",
                ["User"] = (string)store.User["Email"],
                ["Expires"] = DateTime.UtcNow.AddMinutes(5)
            };
            var answer = new System.Collections.Generic.Dictionary<string, string> { ["code"] = code };
            if (!string.IsNullOrEmpty(q["state"]))
                answer["state"] = q["state"];
            return Results.Redirect(QueryHelpers.AddQueryString(redirectUri, answer));
        }

        private static async Task<IResult> Token(HttpContext context, Store store)
        {
            if (!context.Request.HasFormContentType)
                return OAuthError("invalid_request", "The body must be a form");
            var form = await context.Request.ReadFormAsync();
            var clientId = (string)form["client_id"];
            var basic = (string)context.Request.Headers.Authorization;
            // Only the client id is read from a Basic header and the secret after the colon is
            // never checked, whereas a provider that authenticates a client by client_secret_basic
            // refuses a wrong secret.
            if (string.IsNullOrEmpty(clientId) && basic != null && basic.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                clientId = Uri.UnescapeDataString(Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6).Trim())).Split(':')[0]);
            if (Client(store, clientId) == null)
                return OAuthError("invalid_client", "Unknown client", StatusCodes.Status401Unauthorized);

            switch ((string)form["grant_type"])
            {
                case "authorization_code":
                    if (!store.Codes.Remove((string)form["code"] ?? "", out var grant) || (DateTime)grant["Expires"] <= DateTime.UtcNow || (string)grant["ClientId"] != clientId)
                        return OAuthError("invalid_grant", "The code is unknown, used or expired");
                    if ((string)grant["RedirectUri"] != form["redirect_uri"])
                        return OAuthError("invalid_grant", "redirect_uri differs from the authorize request's");
                    string verifier = form["code_verifier"];
                    var challenge = (string)grant["Method"] == "S256" && verifier != null ? WebEncoders.Base64UrlEncode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) : verifier;
                    if (verifier == null || challenge != (string)grant["Challenge"])
                        return OAuthError("invalid_grant", "PKCE verification failed");
                    grant["Session"] = Store.NewSecret();
                    return TokenAnswer(Issue(context, store, grant, (string)grant["Nonce"]));

                case "refresh_token":
                    if (!store.RefreshTokens.Remove((string)form["refresh_token"] ?? "", out var refresh) || (string)refresh["ClientId"] != clientId)
                        return OAuthError("invalid_grant", "The refresh token is unknown or revoked");
                    return TokenAnswer(Issue(context, store, refresh, null));

                default:
                    return OAuthError("unsupported_grant_type", "Only authorization_code and refresh_token are supported");
            }
        }

        private static IResult UserInfo(HttpContext context, Store store)
        {
            // Unlike an OpenID Connect userinfo endpoint, which takes an access token, this stub
            // also answers to the id token sent as the bearer, because Issue stores both tokens in
            // store.Tokens under the same grant.
            var user = UserOf(store, context);
            if (user == null)
                return Results.Json(new { error = "invalid_token" }, statusCode: StatusCodes.Status401Unauthorized);
            return Results.Content(UserClaims(user).ToString(Formatting.None), "application/json");
        }

        private static IResult Logout(HttpContext context, Store store)
        {
            var q = context.Request.Query;
            // Any id token signed here is a hint, also one whose session has ended or been refreshed since.
            var hint = (string)q["id_token_hint"] ?? "";
            var claims = SignedHere(store, hint);
            if (claims == null)
                return Results.BadRequest("id_token_hint is not a token issued here");
            string redirectUri = q["post_logout_redirect_uri"];
            if (redirectUri != null && Client(store, (string)claims["aud"])?["PostLogoutRedirectUris"].Values<string>().Contains(redirectUri) != true)
                return Results.BadRequest("post_logout_redirect_uri is not registered for this client");

            if (store.Tokens.TryGetValue(hint, out var grant))
            {
                var session = (string)grant["Session"];
                foreach (var tokens in new[] { store.Tokens, store.RefreshTokens })
                {
                    foreach (var token in tokens.Where(t => (string)t.Value["Session"] == session).Select(t => t.Key).ToList())
                        tokens.Remove(token);
                }
            }
            if (redirectUri == null)
                return Results.Text("Signed out");
            return Results.Redirect(string.IsNullOrEmpty(q["state"]) ? redirectUri : QueryHelpers.AddQueryString(redirectUri, "state", q["state"]));
        }

        private static JObject Client(Store store, string clientId) => store.Find("SignIn", "Clients", "ClientId", clientId ?? "");

        /// <summary>Access and id token for the grant's user, and a new refresh token when offline_access was asked for.</summary>
        private static JObject Issue(HttpContext context, Store store, JObject grant, string nonce)
        {
            var user = store.Find("People", null, "Email", grant["User"]);
            var now = DateTimeOffset.UtcNow;
            var expires = now.Add(TokenLifetime);
            var common = new JObject { ["iss"] = Api.ServerUrl(context), ["sub"] = user["Id"], ["iat"] = now.ToUnixTimeSeconds(), ["exp"] = expires.ToUnixTimeSeconds() };

            var access = (JObject)common.DeepClone();
            access["aud"] = "api://selrovik";
            access["cid"] = grant["ClientId"];
            access["scp"] = new JArray(((string)grant["Scope"]).Split(' '));
            access["jti"] = Store.NewSecret();

            var id = (JObject)common.DeepClone();
            id.Merge(UserClaims(user));
            id["aud"] = grant["ClientId"];
            id["jti"] = Store.NewSecret();
            if (nonce != null)
                id["nonce"] = nonce;

            var answer = new JObject { ["token_type"] = "Bearer", ["expires_in"] = (int)TokenLifetime.TotalSeconds, ["scope"] = grant["Scope"] };
            var issued = (JObject)grant.DeepClone();
            issued["Expires"] = expires.UtcDateTime;
            store.Tokens[(string)(answer["access_token"] = Jwt(store, access))] = issued;
            store.Tokens[(string)(answer["id_token"] = Jwt(store, id))] = issued;
            if (((string)grant["Scope"]).Split(' ').Contains("offline_access"))
                store.RefreshTokens[(string)(answer["refresh_token"] = Store.NewSecret())] = (JObject)grant.DeepClone();
            return answer;
        }

        private static JObject UserClaims(JObject user) => new JObject
        {
            ["sub"] = user["Id"],
            ["name"] = user["DisplayName"],
            ["email"] = user["Email"],
            ["preferred_username"] = user["Email"],
            ["given_name"] = user["FirstName"],
            ["family_name"] = user["LastName"]
        };

        private static string Jwt(Store store, JObject claims)
        {
            var header = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(new JObject { ["alg"] = "RS256", ["kid"] = store.KeyId, ["typ"] = "JWT" }.ToString(Formatting.None)));
            var payload = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
            var signature = store.SigningKey.SignData(Encoding.ASCII.GetBytes(header + "." + payload), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return header + "." + payload + "." + WebEncoders.Base64UrlEncode(signature);
        }

        /// <summary>The claims of a JWT signed with this server's key, else null.</summary>
        private static JObject SignedHere(Store store, string jwt)
        {
            var parts = jwt.Split('.');
            if (parts.Length != 3)
                return null;
            try
            {
                var signed = store.SigningKey.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), WebEncoders.Base64UrlDecode(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return signed ? JObject.Parse(Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(parts[1]))) : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static IResult TokenAnswer(JObject answer) => Results.Content(answer.ToString(Formatting.None), "application/json");

        private static IResult OAuthError(string error, string description, int status = StatusCodes.Status400BadRequest) =>
            Results.Json(new { error, error_description = description }, statusCode: status);
    }
}
