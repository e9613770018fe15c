/*
 * Each call builds a new HttpConfiguration and wraps it in an HttpServer used as the HttpClient's
 * handler, so test requests pass through the whole Web API pipeline in memory, with no socket, and
 * relative URIs resolve against Home; Token and Request supply the credentials a company-file user
 * sends.
 */
using System;
using System.Net.Http;
using System.Text;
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
        /// <summary>
        /// The trailing slash is needed: without it, a relative URI such as "{id}/" would replace
        /// "AccountRight" instead of being appended after it.
        /// </summary>
        public const string Home = "http://localhost:8080/AccountRight/";

        public static HttpClient CreateClient(InstallationContext installationContext = InstallationContext.HostedOnLocalhost,
            Action<ContainerBuilder> updateBuilder = null)
        {
            var config = new HttpConfiguration();
            config.Configure(new ApiExecutionContext { InstallationContext = installationContext }, updateBuilder);

            return new HttpClient(new HttpServer(config)) { BaseAddress = new Uri(Home) };
        }

        public static string Token(string username, string password)
        {
            // Basic credential format, Base64 of UTF-8 "user:password"; for example "Clerk" and
            // "clerk-pass" encode the bytes of "Clerk:clerk-pass".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
        }

        /// <summary>
        /// A request of a company-file user, with the x-myobapi-cftoken header.
        /// </summary>
        public static HttpRequestMessage Request(HttpMethod method, string uri, string username = "Clerk", string password = "clerk-pass")
        {
            var request = new HttpRequestMessage(method, uri);
            request.Headers.Add("x-myobapi-cftoken", Token(username, password));
            return request;
        }
    }
}
