/*
 * Signs a user in to a backend through either Azure AD (using MSAL) or Okta (using an OpenID
 * Connect client), and checks each token with IBSSAPIService.TestLogin before building a User.
 * LoginUser is the entry point. It asks the backend for the user's identity providers and, when
 * exactly one comes back, sends the work to SignInWithAAD or SignInWithOkta. For Okta it then
 * saves the tenant, client and tokens to Preferences and SecureStorage, and finally calls
 * IBSSAPIService.Login. Sign-in sets _usedProvider, _publicClientApplication and _aadScopes, which
 * SignOutAsync and RefreshTokenAsync read later; the Okta branches of those two methods read the
 * stored values instead.
 */
using Microsoft.Identity.Client;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using ZallaRa.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using System.Diagnostics;
using System.Collections.Generic;
using IdentityModel.OidcClient.Results;
using IdentityModel;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;

namespace ZallaRa.Services
{
	public class SharedAuthService
	{
		/// <summary>
		/// Used as the iOS keychain group and as the scheme of both the MSAL and Okta redirect
		/// URIs.
		/// </summary>
		string _appId;
		/// <summary>
		/// Appears only in the Android MSAL redirect URI.
		/// </summary>
		string _appHash;
		/// <summary>
		/// Passed to TestLogin; SignInWithOkta returns null when this is blank.
		/// </summary>
		string _apiKey;
		/// <summary>
		/// A new one is built on every SignInWithAAD call; SignOutAsync and RefreshTokenAsync reuse
		/// whichever was built last.
		/// </summary>
		IPublicClientApplication _publicClientApplication;
		string[] _aadScopes;
		/// <summary>
		/// Starts as AzureAD, so SignOutAsync before any sign-in takes the AAD branch. That branch
		/// returns true because no client exists yet.
		/// </summary>
		IdentityProviderType _usedProvider = IdentityProviderType.AzureAD;

		public SharedAuthService(string appId, string appHash, string apiKey)
		{
			_appId = appId;
			_appHash = appHash;
			_apiKey = apiKey;
		}

		public string AADRedirectUri
		{
			get
			{
				if (DeviceInfo.Platform == DevicePlatform.Android)
					return $"msauth://{_appId}/{_appHash}";
				else if (DeviceInfo.Platform == DevicePlatform.iOS)
					return $"msauth.{_appId}://auth";
				else return string.Empty;
			}
		}

		/// <summary>
		/// Static, so every instance shares it; it is handed to WithParentActivityOrWindow for each
		/// interactive MSAL prompt.
		/// </summary>
		public static object ParentWindow { get; set; }

		/// <summary>
		/// Returns null on a blank argument, a failed backend check or any exception. Otherwise it
		/// returns a User that carries the MSAL access token.
		/// </summary>
		public async Task<User> SignInWithAAD(string clientId, string tenantId, string username, bool isSilent = false)
		{
			if (string.IsNullOrWhiteSpace(clientId) || 
				string.IsNullOrWhiteSpace(tenantId) || 
				string.IsNullOrWhiteSpace(username))
				return null;

			// Requests two scopes: the Graph User.Read scope and the User.Read scope exposed by
			// the API registered under clientId.
			_aadScopes = new string[]{ "User.Read", $"api://{clientId}/User.Read" };

			try {

				// The tenant-specific authority is set with validation turned on, so every token
				// is issued for that tenant.
				_publicClientApplication = PublicClientApplicationBuilder.Create(clientId)
											.WithIosKeychainSecurityGroup(_appId)
											.WithRedirectUri(AADRedirectUri)
											.WithAuthority($"https://login.microsoftonline.com/{tenantId}", true)
											.Build();

				IEnumerable<IAccount> accounts = await _publicClientApplication.GetAccountsAsync();
				// With an empty account cache firstAccount is null, and the silent call below then
				// fails with MsalUiRequiredException. That sends control to the interactive retry
				// in the catch block.
				IAccount firstAccount = accounts.FirstOrDefault();

				AuthenticationResult authResult;

				if (isSilent) {
					authResult = await _publicClientApplication.AcquireTokenSilent(_aadScopes, firstAccount).ExecuteAsync();
				} else
					authResult = await _publicClientApplication.AcquireTokenInteractive(_aadScopes)
															 .WithParentActivityOrWindow(ParentWindow)
															 .WithUseEmbeddedWebView(true)
															 .ExecuteAsync();

				// The token must also be accepted by the backend; if MSAL succeeds but this check
				// fails, the method still returns null.
				bool success = await IBSSAPIService.TestLogin(_apiKey, authResult?.AccessToken);
				if (!success)
				{
					SharedGlobal.TrackError(new Exception("AAD sign-in test login failed"), new Dictionary<string, string>
				{
					{ "ClientId", clientId },
					{ "TenantId", tenantId },
					{ "Username", username },
					{ "IsSilent", isSilent.ToString() }
				});
					Debugger.Break();
					return null;
				}

				_usedProvider = IdentityProviderType.AzureAD;
				var token = new JwtSecurityTokenHandler().ReadToken(authResult?.IdToken) as JwtSecurityToken;
				// The display name comes from the ID token's "name" claim, matched
				// case-insensitively; if it is absent, the username is used instead.
				var name = token?.Claims.FirstOrDefault(c => c.Type.Equals("name", StringComparison.InvariantCultureIgnoreCase))?.Value;
				return new User(name ?? username, authResult.AccessToken, null, "", "", name, true);
			} catch (MsalUiRequiredException requiredException) {
				//https://docs.microsoft.com/en-us/azure/active-directory/develop/scenario-mobile-acquire-token?tabs=android
				//https://docs.microsoft.com/en-us/azure/active-directory/develop/msal-net-use-brokers-with-xamarin-apps
				//https://github.com/MicrosoftDocs/xamarin-docs
				//https://docs.microsoft.com/en-us/dotnet/api/microsoft.identity.client.publicclientapplication?view=azure-dotnet
				//https://stackoverflow.com/questions/55337231/xamarin-activitylifecyclecallback-is-not-working-with-microsoft-identity-client

				try {
					// Runs whatever isSilent says, so a silent call can still show a sign-in
					// prompt. The login hint fills in the username.
					var logonResult = await _publicClientApplication.AcquireTokenInteractive(_aadScopes)
						.WithParentActivityOrWindow(ParentWindow)
						.WithLoginHint(username)
						.ExecuteAsync();

					bool aadSuccess = await IBSSAPIService.TestLogin(_apiKey, logonResult?.AccessToken);
					if (!aadSuccess)
					{
						SharedGlobal.TrackError(new Exception("AAD sign-in, test login failed"), new Dictionary<string, string>
						{
							{ "ClientId", clientId },
							{ "TenantId", tenantId },
							{ "Username", username },
							{ "IsSilent", isSilent.ToString() }
						});
						Debugger.Break();
						return null;
					}
					_usedProvider = IdentityProviderType.AzureAD;
					// Unlike the first path, this one reads no ID token and passes empty strings
					// where that path passes the name claim.
					return new User(username, logonResult.AccessToken, null, "", "", "", true);
				} catch (Exception exception) {
					SharedGlobal.TrackError(exception, null);
					Debugger.Break();
					return null;
				}
			} catch (Exception exception) {
				SharedGlobal.TrackError(exception, null);
				Debugger.Break();
				return null;
			}
		}

		/// <summary>
		/// Tries the refresh token first. If that yields no usable identity token, it falls back to
		/// an interactive login, or returns null when isSilent is true. Every token it returns has
		/// passed TestLogin.
		/// </summary>
		public async Task<User> SignInWithOkta(string tenantDomain, string clientId, string displayName, string refreshToken, string userName, bool isSilent = false)
		{
			IBrowser browser = DependencyService.Get<IBrowser>();


			// The offline_access scope asks for a refresh token. The redirect URI uses _appId as
			// its scheme, so the platform browser must send that scheme back to the app.
			OidcClientOptions options = new OidcClientOptions
			{
				Authority = $"https://{tenantDomain}",
				ClientId = clientId,
				Scope = "openid profile email offline_access",
				RedirectUri = $"{_appId}://oauth2redirect",
				Browser = browser,
				Flow = OidcClientOptions.AuthenticationFlow.AuthorizationCode, 
				ResponseMode = OidcClientOptions.AuthorizeResponseMode.Redirect, 
			};

			OidcClient okta_client = new OidcClient(options);
			string identityToken = null;
			string username = null;
			string new_refreshToken = null;
			string displayedName = displayName;

			if (!string.IsNullOrEmpty(refreshToken))
			{
				RefreshTokenResult refreshTokenResult = await okta_client.RefreshTokenAsync(refreshToken);
				identityToken = refreshTokenResult?.IdentityToken;
				new_refreshToken = refreshTokenResult?.RefreshToken;

				// A token the backend rejects is cleared here, so the interactive branch below
				// runs instead of returning it.
				if (identityToken != null && !await IBSSAPIService.TestLogin(_apiKey, identityToken))
				{
					identityToken = null;
					SharedGlobal.TrackError(new Exception("Okta sign-in, test login failed"), new Dictionary<string, string>
					{
						{ "TenantDomain", tenantDomain },
						{ "ClientId", clientId },
						{ "DisplayName", displayName },
						{ "UserName", userName },
						{ "IsSilent", isSilent.ToString() }
					});
					Debugger.Break();
				}
			}

			// Also reached when the refresh call returns no identity token.
			if (string.IsNullOrEmpty(identityToken))
			{
				if (isSilent) {
					return null;
				}

				LoginResult result = await okta_client.LoginAsync(new LoginRequest());
				if (result != null && result.User != null && result.User.Claims != null && result.User.Identity != null) {
					identityToken = result.IdentityToken;
					new_refreshToken = result.RefreshToken;
					// The username comes from the "email" claim and the display name from the
					// identity's name; both are set only on this interactive path.
					username = result.User.Claims.FirstOrDefault(claim => claim.Type.Equals("email"))?.Value;
					displayedName = result.User.Identity.Name;
				} else {
					SharedGlobal.TrackError(new Exception("Okta sign-in, login failed"), new Dictionary<string, string>
					{
						{ "TenantDomain", tenantDomain },
						{ "ClientId", clientId },
						{ "DisplayName", displayName },
						{ "UserName", userName },
						{ "IsSilent", isSilent.ToString() }
					});
					Debugger.Break();
					return null;
				}
			}

			// This early exit returns null without calling TrackError.
			if (string.IsNullOrWhiteSpace(_apiKey) || string.IsNullOrWhiteSpace(identityToken)) 
				return null;

			// A token from the refresh path is checked a second time here.
			bool success = await IBSSAPIService.TestLogin(_apiKey, identityToken);
			if (!success)
			{
				SharedGlobal.TrackError(new Exception("Okta sign-in, test login failed"), new Dictionary<string, string>
					{
						{ "TenantDomain", tenantDomain },
						{ "ClientId", clientId },
						{ "DisplayName", displayName },
						{ "UserName", userName },
						{ "IsSilent", isSilent.ToString() }
					});
				Debugger.Break();
				return null;
			}

			_usedProvider = IdentityProviderType.Okta;
			refreshToken = new_refreshToken;

			// The username falls back to the passed userName when no email claim was read, which
			// is always the case on the refresh path. The identity token, not an access token,
			// becomes the User's token.
			return new User(username ?? userName, identityToken, new_refreshToken, "", "", displayedName, true);
		}

		public async Task<bool> SignOutAsync()
		{
			switch (_usedProvider) {
				case IdentityProviderType.AzureAD:
					try {
						if (_publicClientApplication == null)
							return true;

						var accounts = await _publicClientApplication.GetAccountsAsync();
						// Removes one account at a time and lists the accounts again after each
						// removal, until the cache is empty.
						while (accounts != null && accounts.Any()) {
							await _publicClientApplication.RemoveAsync(accounts.FirstOrDefault());
							accounts = await _publicClientApplication.GetAccountsAsync();
						}
						return true;
					} catch (Exception exception) {
						SharedGlobal.TrackError(exception, null);
						Debugger.Break();
						return false;
					}

				case IdentityProviderType.Okta:

					// Depends on LoginUser having stored these values after an Okta sign-in; if
					// any is missing, the method returns false without calling the provider.
					string okta_identiy_token = await SecureStorage.GetAsync("OktaIdentityToken");

					string tenantDomain = Preferences.Get("IdentityProviderTenantDomain", null);
					string clientId = Preferences.Get("IdentityProviderClientId", null);

					if (string.IsNullOrWhiteSpace(okta_identiy_token) || string.IsNullOrWhiteSpace(tenantDomain) || string.IsNullOrWhiteSpace(clientId)) {
						Debugger.Break();
						return false;
					}

					IBrowser browser = DependencyService.Get<IBrowser>();

					OidcClientOptions options = new OidcClientOptions
					{
						Authority = $"https://{tenantDomain}",
						ClientId = clientId,
						Scope = "openid profile email offline_access",
						PostLogoutRedirectUri = $"{_appId}://oauth2redirect",
						Browser = browser,
						ResponseMode = OidcClientOptions.AuthorizeResponseMode.Redirect
					};

					OidcClient client = new OidcClient(options);

					// The stored identity token is sent as the hint so the provider can identify
					// which session to end.
					var logoutResult = await client.LogoutAsync(new LogoutRequest {IdTokenHint = okta_identiy_token});

					if(logoutResult == null || logoutResult.IsError) {
						SharedGlobal.TrackError(new Exception("Okta logout failed"), new Dictionary<string, string>
					{
						{ "TenantDomain", tenantDomain },
						{ "ClientId", clientId },
						{ "IsError", logoutResult?.IsError.ToString() }
					});
						Debugger.Break();
						return false;
					}

					return true;
				// No sign-out is done for this provider, so the method reports false.
				case IdentityProviderType.GoogleWorkspace:
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Renews the token for the provider from the last sign-in and logs in to the backend with
		/// it. Failures are tracked but never thrown, except for an unknown provider.
		/// </summary>
		public async Task RefreshTokenAsync()
		{
			switch (_usedProvider) {
				case IdentityProviderType.AzureAD:
					try {
					IEnumerable<IAccount> accounts = await _publicClientApplication.GetAccountsAsync();
					IAccount firstAccount = accounts.FirstOrDefault();

					var authResult = await _publicClientApplication.AcquireTokenSilent(_aadScopes, firstAccount).ExecuteAsync();
					// Calls Login, not TestLogin, and passes no API key.
					bool AADSuccess = await IBSSAPIService.Login(authResult?.AccessToken);
					if (!AADSuccess)
					{
						Debugger.Break();
						SharedGlobal.TrackError(new Exception("AAD login failed after token refresh"), new Dictionary<string, string>
						{
							{ "AccessTokenPresent", (authResult?.AccessToken != null).ToString() }
						});
					}
				} catch (Exception e) {
					SharedGlobal.TrackError(e, null);
					Debugger.Break();
				}

				break;
				case IdentityProviderType.Okta:

					string okta_refresh_token = await SecureStorage.GetAsync("OktaRefreshToken");

					string okta_tenantDomain = Preferences.Get("IdentityProviderTenantDomain", null);
					string okta_clientId = Preferences.Get("IdentityProviderClientId", null);

					if (string.IsNullOrWhiteSpace(okta_refresh_token) || string.IsNullOrWhiteSpace(okta_tenantDomain) || string.IsNullOrWhiteSpace(okta_clientId)) {
						Debugger.Break();
						SharedGlobal.TrackError(new Exception("Refresh token: Okta cached value(s) missing"), new Dictionary<string, string>
						{
							{ "OktaRefreshTokenPresent", (!string.IsNullOrWhiteSpace(okta_refresh_token)).ToString() },
							{ "TenantDomain", okta_tenantDomain },
							{ "ClientId", okta_clientId },
						});
						return;
					}

					// No browser or redirect is set, because a refresh-token exchange does not
					// need them.
					OidcClientOptions options = new OidcClientOptions { Authority = $"https://{okta_tenantDomain}", ClientId = okta_clientId, Scope = "openid profile email offline_access" };

					OidcClient okta_client = new OidcClient(options);
					RefreshTokenResult refreshToken = await okta_client.RefreshTokenAsync(okta_refresh_token);
					if(refreshToken?.IdentityToken == null) {
						SharedGlobal.TrackError(new Exception("Refresh token result 'IdentityToken' null"), new Dictionary<string, string>
						{
							{ "TenantDomain", okta_tenantDomain },
							{ "ClientId", okta_clientId },
						});
						Debugger.Break();
						return;
					}
					bool oktaSuccess = await IBSSAPIService.Login(refreshToken?.IdentityToken);
					if (!oktaSuccess)
					{
						SharedGlobal.TrackError(new Exception("Okta login failed after token refresh"), new Dictionary<string, string>
						{
							{ "TenantDomain", okta_tenantDomain },
							{ "ClientId", okta_clientId }
						});
						Debugger.Break();
						return;
					}
					// The new refresh token replaces the stored one only after the backend accepts
					// the refreshed identity token.
					await SecureStorage.SetAsync("OktaRefreshToken", refreshToken?.RefreshToken);
					break;
				case IdentityProviderType.GoogleWorkspace:
					break;
				default:
					// Unlike SignOutAsync, an unknown provider here throws instead of returning
					// quietly.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns null unless the backend lists exactly one supported identity provider and both
		/// the sign-in and Login succeed.
		/// </summary>
		public async Task<User> LoginUser(string apiKey, string UserName, bool isSilent)
		{
			User user = null;

			var response = await IBSSAPIService.GetIdentityProviders(apiKey, UserName);
			if (response == null || !response.IsSuccessful) {
				SharedGlobal.TrackError(new Exception("GetIdentityProviders failed"), new Dictionary<string, string> {
					{"resource", "/identity-providers"}
				});
				Debugger.Break();
				return null;
			}

			List<IdentityProviderModel> identityProviders = response.Model;
			if (!identityProviders.Any()) {
				SharedGlobal.TrackError(new Exception("No identity providers"), new Dictionary<string, string> {
					{"resource", "/identity-providers"}
				});
				Debugger.Break();
				return null;
			}

			// A list with more than one provider falls through to the final return null, and no
			// error is tracked.
			if (identityProviders.Count == 1) {
				var identityProvider = identityProviders.First();

				switch (identityProvider.SecurityProviderTypeId) {
					case IdentityProviderType.AzureAD:
						user = await SignInWithAAD(identityProvider.ClientId, identityProvider.TenantId, UserName, isSilent);
						if (user == null)
							return null;
						break;
					case IdentityProviderType.Okta:
						// A refresh token saved by an earlier login lets SignInWithOkta succeed
						// without a prompt, which a silent call needs.
						string okta_refresh_token = await SecureStorage.GetAsync("OktaRefreshToken");

						user = await SignInWithOkta(identityProvider.TenantDomain, identityProvider.ClientId, identityProvider.Name, okta_refresh_token, UserName, isSilent);
						if (user == null)
							return null;

						// Saved only after a successful sign-in, so that SignOutAsync and
						// RefreshTokenAsync can later build their own Okta clients.
						Preferences.Set("IdentityProviderTenantDomain", identityProvider.TenantDomain);
						Preferences.Set("IdentityProviderClientId", identityProvider.ClientId);

						await SecureStorage.SetAsync("OktaIdentityToken", user.Token);
						await SecureStorage.SetAsync("OktaRefreshToken", user.RefreshToken);
						break;
					default:
						return null;
				}
				// Logs in to the backend with the User's token: the AAD access token or the Okta
				// identity token.
				bool success = await IBSSAPIService.Login(user.Token);
				if (!success) {
					SharedGlobal.TrackError(new Exception("Login failed"), null);
					return null;
				}
				return user;
			}
			return null;
		}
	}
}
