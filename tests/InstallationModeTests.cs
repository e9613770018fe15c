using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.Huxley.Library.API;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// The discovery module that Configure picks by InstallationContext.
    /// </summary>
    [Collection("AccountRight install")]
    public class InstallationModeTests
    {
        private readonly AccountRightInstall _install;

        public InstallationModeTests(AccountRightInstall install)
        {
            _install = install;
        }

        /// <summary>
        /// The program configured for a Network mode, with AccountRight Server's library service over the test library.
        /// </summary>
        private HttpClient CreateNetworkClient(InstallationContext installationContext)
        {
            return ApiServer.CreateClient(installationContext,
                b => b.RegisterInstance(new LibraryService(_install.LibraryFolder)).As<ILibraryService>());
        }

        private static HttpRequestMessage Get(string uri, string username, string password)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.Add("x-myobapi-cftoken", Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
            return request;
        }

        [Fact]
        public async Task Network_mode_serves_the_company_files_of_the_library_service()
        {
            using (var client = CreateNetworkClient(InstallationContext.Network))
            {
                var files = JArray.Parse(await client.GetStringAsync(""));
                Assert.Contains(files, f => (string)f["Id"] == AccountRightInstall.ClearwaterTraders);

                var resources = await client.SendAsync(Get(AccountRightInstall.ClearwaterTraders + "/", "Clerk", "clerk-pass"));
                Assert.Equal(HttpStatusCode.OK, resources.StatusCode);

                var wrongPassword = await client.SendAsync(Get(AccountRightInstall.ClearwaterTraders + "/", "Clerk", "wrong"));
                Assert.Equal(HttpStatusCode.Unauthorized, wrongPassword.StatusCode);

                var unknown = await client.SendAsync(Get(Guid.NewGuid() + "/", "Clerk", "clerk-pass"));
                Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            }
        }

        [Fact]
        public async Task Developer_mode_finds_the_adapter_beside_the_build_without_a_registered_install()
        {
            using (var client = ApiServer.CreateClient(InstallationContext.DevelopmentLocalHostMode))
            {
                var response = await client.SendAsync(Get(AccountRightInstall.HarbourBakery + "/", "Administrator", ""));

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
        }

        [Fact]
        public async Task Developer_network_mode_serves_the_library_service_with_the_adapter_beside_the_build()
        {
            using (var client = CreateNetworkClient(InstallationContext.DevelopmentNetworkMode))
            {
                var response = await client.SendAsync(Get(AccountRightInstall.HarbourBakery + "/", "Administrator", ""));

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
        }
    }
}
