using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Win32;
using VALNEVIK.AccountRight.API.Core.Hosting;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// The discovery module that Configure picks by InstallationContext.
    /// </summary>
    [Collection("AccountRight install")]
    public class InstallationModeTests
    {
        /// <summary>
        /// The Network modes read NetworkLibraryPath from the tests' App.config. Mono's System.Web empties the
        /// appSettings of an AppDomain other than the default one once it has encoded a URL, so each runs in a new one.
        /// </summary>
        public class NetworkMode : MarshalByRefObject
        {
            /// <summary>
            /// The status and body of each answer, through one configuration: it reads the setting with the first request.
            /// </summary>
            public string[] Get(InstallationContext installationContext, string[] uris)
            {
                // A Task can't cross the AppDomain boundary, so this call blocks on each response
                // and hands back plain strings.
                using (var client = ApiServer.CreateClient(installationContext))
                {
                    return uris.Select(uri => client.SendAsync(ApiServer.Request(HttpMethod.Get, uri, "Administrator", "")).Result)
                        .Select(response => (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result).ToArray();
                }
            }
        }

        /// <summary>
        /// Without the local library's registry value, so that only NetworkLibraryPath names a library.
        /// </summary>
        private static string[] GetInNetworkMode(InstallationContext installationContext, params string[] uris)
        {
            // Reusing the current setup lets the new domain read the same App.config and load the
            // same assemblies.
            var domain = AppDomain.CreateDomain(installationContext.ToString(), null, AppDomain.CurrentDomain.SetupInformation);
            // OpenSubKey needs write access to HKLM here, and it returns null if the key is
            // absent. The value is removed before the new domain starts, so the library is found
            // only through NetworkLibraryPath.
            using (var server = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VALNEVIK\HuxleyServer", true))
            {
                var libraryRoot = server.GetValue("LibraryRoot");
                // DeleteValue throws if the value is absent, so the key must hold LibraryRoot on
                // entry. Flush writes the removal before the other domain reads the registry.
                server.DeleteValue("LibraryRoot");
                server.Flush();
                try
                {
                    var networkMode = (NetworkMode)domain.CreateInstanceAndUnwrap(typeof(NetworkMode).Assembly.FullName, typeof(NetworkMode).FullName);
                    return networkMode.Get(installationContext, uris);
                }
                finally
                {
                    // This is restored even when a request fails, so the other tests of the
                    // "AccountRight install" collection find the local library again. Tests in one
                    // xUnit collection don't run in parallel, which keeps them from seeing the
                    // value missing.
                    server.SetValue("LibraryRoot", libraryRoot);
                    AppDomain.Unload(domain);
                }
            }
        }

        [Fact]
        public void Network_mode_serves_the_company_files_of_the_network_library()
        {
            // The empty path lists the library's company files. A fresh Guid names no company
            // file, hence 404.
            var answers = GetInNetworkMode(InstallationContext.Network, "", AccountRightInstall.ClearwaterTraders + "/", Guid.NewGuid() + "/");

            Assert.Contains(AccountRightInstall.ClearwaterTraders, answers[0]);
            Assert.StartsWith("200 ", answers[1]);
            Assert.StartsWith("404 ", answers[2]);
        }

        [Fact]
        public async Task Developer_mode_finds_the_adapter_beside_the_build_without_a_registered_install()
        {
            using (var client = ApiServer.CreateClient(InstallationContext.DevelopmentLocalHostMode))
            {
                var response = await client.SendAsync(ApiServer.Request(HttpMethod.Get, AccountRightInstall.HarbourBakery + "/", "Administrator", ""));

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
        }

        [Fact]
        public void Developer_network_mode_serves_the_network_library_with_the_adapter_beside_the_build()
        {
            var answers = GetInNetworkMode(InstallationContext.DevelopmentNetworkMode, AccountRightInstall.HarbourBakery + "/");

            Assert.StartsWith("200 ", answers[0]);
        }
    }
}
