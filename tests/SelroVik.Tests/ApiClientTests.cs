/*
 * Points the API client at a local HttpListener that answers every request with a 404 and a JSON
 * message. It then checks that GetAppRightsAsync returns an unsuccessful response carrying that
 * status and message and no model. It also checks that the request path was built from the URL
 * template with ApiCode in place of {code}. The URL setting and ApiCode belong to the whole
 * process, so they are saved before the call and restored in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZallaRa.Services;

namespace SelroVik.Tests
{
    public class ApiClientTests
    {
        [Fact]
        public async Task ErrorStatusGivesUnsuccessfulResponseWithServerMessage()
        {
            // HttpListener needs a fixed port in its prefix, so a free one is found by binding a
            // TcpListener to port 0, reading the port it got and releasing it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Every request is answered (the app, if it runs, may poll meanwhile); the paths asked for are kept.
            var asked = new ConcurrentQueue<string>();
            // The loop has no exit of its own; it stops when disposing the listener at the end of
            // the method makes GetContextAsync throw, and the faulted task is discarded.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    asked.Enqueue(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = 404;
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes("{\"Message\":\"No such building\"}"));
                    context.Response.Close();
                }
            });

            // The client's settings are the process's: the app's are put back afterwards.
            var setting = Environment.GetEnvironmentVariable(IBSSAPIService.ApiUrlSetting);
            var code = IBSSAPIService.ApiCode;
            // The doubled braces leave a literal {code} in the template; with ApiCode "tenant1"
            // the client must turn it into the path asserted below.
            Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, $"http://127.0.0.1:{port}/{{code}}");
            try
            {
                IBSSAPIService.ApiCode = "tenant1";
                var response = await IBSSAPIService.GetAppRightsAsync(99);

                Assert.False(response.IsSuccessful);
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                Assert.Equal("No such building", response.Message);
                Assert.Null(response.Model);
                // Contains rather than Equal, because the queue may also hold paths from other
                // requests answered meanwhile.
                Assert.Contains("/tenant1/api/buildings/99/rights", asked);
            }
            finally
            {
                Environment.SetEnvironmentVariable(IBSSAPIService.ApiUrlSetting, setting);
                IBSSAPIService.ApiCode = code;
            }
        }
    }
}
