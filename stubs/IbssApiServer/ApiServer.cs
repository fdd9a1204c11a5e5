// Stands in for the building services API and the tenant's sign-in service: starts them on
// https://127.0.0.1:PORT with the certificate in cert/ (clients trust cert/server.pem through
// SSL_CERT_FILE). The API answers under /{code}/api/..., the code being the tenant's API code
// (seed.json Tenant.ApiCode); the sign-in service answers at the root. Requests are served one at
// a time, as the store is plain JSON.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using IbssApiServer.Endpoints;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace IbssApiServer
{
    public static class ApiServer
    {
        /// <summary>Starts the server on the loopback port (0 = a free one) with the seed (default: seed.json beside the program).</summary>
        public static async Task<ApiServerHandle> StartAsync(int port = 0, string seedPath = null)
        {
            var folder = AppContext.BaseDirectory;
            var store = new Store(seedPath ?? Path.Combine(folder, "seed.json"));
            var certificate = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(folder, "cert", "server.pfx"), null);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = folder });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            var gate = new SemaphoreSlim(1, 1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next();
                }
                catch (Exception e) when (!context.Response.HasStarted)
                {
                    await Api.Error(StatusCodes.Status500InternalServerError, e.Message).ExecuteAsync(context);
                }
                finally
                {
                    gate.Release();
                }
            });

            SignInEndpoints.Map(app);
            var tenant = app.MapGroup("/{code}").AddEndpointFilter(async (invocation, next) =>
            {
                var context = invocation.HttpContext;
                if (!Store.Same((string)context.Request.RouteValues["code"], (string)store.Tenant["ApiCode"]))
                    return Api.NotFound("API code");
                if (context.GetEndpoint()?.Metadata.GetMetadata<IAllowAnonymous>() == null)
                {
                    var user = SignInEndpoints.UserOf(store, context);
                    if (user == null)
                    {
                        context.Response.Headers.WWWAuthenticate = "Bearer";
                        return Api.Error(StatusCodes.Status401Unauthorized, "The token is missing, expired or was not issued by this tenant");
                    }
                    context.Items["User"] = user;
                }
                return await next(invocation);
            });
            TenantEndpoints.Map(tenant);
            BuildingEndpoints.Map(tenant);
            BookingEndpoints.Map(tenant);
            EquipmentEndpoints.Map(tenant);
            LockerEndpoints.Map(tenant);
            CateringEndpoints.Map(tenant);
            TaskEndpoints.Map(tenant);
            VisitorEndpoints.Map(tenant);
            NotificationEndpoints.Map(tenant);
            RoomControlEndpoints.Map(tenant);
            SearchEndpoints.Map(tenant);

            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new ApiServerHandle(app, new Uri(address).GetLeftPart(UriPartial.Authority), store);
        }
    }

    public sealed class ApiServerHandle : IAsyncDisposable
    {
        private readonly WebApplication _app;

        internal ApiServerHandle(WebApplication app, string baseAddress, Store store)
        {
            _app = app;
            BaseAddress = baseAddress;
            Store = store;
        }

        /// <summary>E.g. https://127.0.0.1:5123; the sign-in service's authority and the Okta tenant domain's host.</summary>
        public string BaseAddress { get; }

        /// <summary>The tenant's API code.</summary>
        public string ApiCode => (string)Store.Tenant["ApiCode"];

        /// <summary>The value for SELROVIK_API_URL: BaseAddress/{code}.</summary>
        public string ApiUrl => BaseAddress + "/{code}";

        /// <summary>The live data, for a test to look at or arrange.</summary>
        public Store Store { get; }

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }
    }
}
