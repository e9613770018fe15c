/*
 * Runs the self-hosted API on a free loopback port, waits for its startup callback, expects OK
 * from the info route, then checks that Stop makes the Start call finish.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using VALNEVIK.AccountRight.API.Core;
using VALNEVIK.AccountRight.API.Core.Hosting;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task The_start_listens_until_it_is_stopped()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped so the host can bind
            // it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var address = "http://localhost:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();

            var listening = new TaskCompletionSource<bool>();
            var host = Task.Factory.StartNew(() => ApiSelfHost.Start(address,
                new ApiExecutionContext { InstallationContext = InstallationContext.HostedOnLocalhost },
                (configuration, container) => listening.SetResult(true)), TaskCreationOptions.LongRunning);
            // Waits at most one minute; if Start fails first, its exception becomes the assertion
            // message.
            await Task.WhenAny(host, listening.Task, Task.Delay(TimeSpan.FromMinutes(1)));
            Assert.True(listening.Task.IsCompleted, host.Exception?.ToString());

            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(address + "AccountRight/Info");
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }

            ApiSelfHost.Stop();
            // Passes only if Start returns within 30 seconds of Stop.
            Assert.Same(host, await Task.WhenAny(host, Task.Delay(TimeSpan.FromSeconds(30))));
        }
    }
}
