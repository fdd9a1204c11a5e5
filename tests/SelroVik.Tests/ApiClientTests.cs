using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZallaRa.Services;

// The API client, the app and the device stand-ins keep process-wide state, so tests run one at a
// time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelroVik.Tests
{
    public class ApiClientTests
    {
        [Fact]
        public async Task ErrorStatusGivesUnsuccessfulResponseWithServerMessage()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var served = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = 404;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes("{\"Message\":\"No such building\"}"));
                context.Response.Close();
                return context.Request.Url.AbsolutePath;
            });

            var setting = Environment.GetEnvironmentVariable(IBSSAPIService.ApiUrlSetting);
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, $"http://127.0.0.1:{port}/{{code}}");
            try
            {
                IBSSAPIService.ApiCode = "tenant1";
                var response = await IBSSAPIService.GetAppRightsAsync(99);

                Assert.False(response.IsSuccessful);
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                Assert.Equal("No such building", response.Message);
                Assert.Null(response.Model);
                Assert.Equal("/tenant1/api/buildings/99/rights", await served);
            }
            finally
            {
                Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, setting);
            }
        }
    }
}
