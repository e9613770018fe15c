using System;
using System.Net.Http;
using System.Web.Http;
using Autofac;
using VALNEVIK.AccountRight.API.Core;
using VALNEVIK.AccountRight.API.Core.Hosting;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// The program's own HttpConfiguration, configured as the start does, served in process.
    /// </summary>
    internal static class ApiServer
    {
        public const string Home = "http://localhost:8080/AccountRight/";

        public static HttpClient CreateClient(InstallationContext installationContext = InstallationContext.HostedOnLocalhost,
            Action<ContainerBuilder> updateBuilder = null)
        {
            var config = new HttpConfiguration();
            config.Configure(new ApiExecutionContext
            {
                InstallationContext = installationContext,
                AuthenticationMode = AuthenticationMode.AuthHeader
            }, updateBuilder);

            return new HttpClient(new HttpServer(config)) { BaseAddress = new Uri(Home) };
        }
    }
}
