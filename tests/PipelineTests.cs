/*
 * Tests the message handlers in front of the controllers: company file id checking, the Basic
 * authentication challenge, password masking in the request log, the empty-body check on PUT, CORS
 * preflight answers and the HTTPS-only switch. Most tests go through a client from
 * ApiServer.CreateClient; the HTTPS test passes an extra Autofac registration so the server sees a
 * configuration with HttpsOnly set. The log test calls Serialize directly on a request without a
 * server.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// The message handlers that ConfigurationExtension.Configure puts in front of every controller.
    /// </summary>
    public class PipelineTests
    {
        /// <summary>
        /// A well-formed Guid, so requests that use it get past the id check and reach the later
        /// handlers.
        /// </summary>
        private const string CompanyFileId = "6f8a2c1e-2b3c-4d5e-8f90-123456789abc";

        /// <summary>
        /// Reads the Name of the first entry in the Errors list of a JSON error body.
        /// </summary>
        private static async Task<string> FirstErrorName(HttpResponseMessage response)
        {
            var body = JObject.Parse(await response.Content.ReadAsStringAsync());
            return (string)body["Errors"][0]["Name"];
        }

        [Fact]
        public async Task A_company_file_id_that_is_not_a_guid_is_refused()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The first path segment is the company file id; a value that isn't a Guid is
                // refused before any credentials are asked for.
                var response = await client.GetAsync("not-a-guid/");

                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Equal("InvalidCompanyFileId", await FirstErrorName(response));
            }
        }

        [Fact]
        public async Task A_company_file_request_without_credentials_asks_for_basic_authentication()
        {
            using (var client = ApiServer.CreateClient())
            {
                // No credentials at all gives 401 with a single Basic challenge.
                var response = await client.GetAsync(CompanyFileId + "/");

                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                Assert.Equal("Basic", response.Headers.WwwAuthenticate.Single().Scheme);
            }
        }

        [Fact]
        public void The_log_of_a_request_with_query_credentials_leaves_out_the_password()
        {
            // The password is passed in the query string, the place the log serializer has to mask
            // it.
            var request = new HttpRequestMessage(HttpMethod.Get, ApiServer.Home + CompanyFileId + "/?username=Administrator&password=s3cret&$top=1");

            var logged = request.Serialize(new ApiRequestContext(InstallationContext.HostedOnLocalhost) { Username = "Administrator" }, "GateExit");

            Assert.Contains("Username=Administrator", logged);
            // Only the password value is replaced by ***; the other query values keep their place
            // and text.
            Assert.Contains("?username=Administrator&password=***&$top=1", logged);
        }

        [Fact]
        public async Task A_put_without_a_body_is_refused()
        {
            using (var client = ApiServer.CreateClient())
            {
                // This request has no credentials either, yet the answer is 400 for the missing
                // body, not 401.
                var response = await client.PutAsync(CompanyFileId + "/Contact/" + CompanyFileId, new StringContent(string.Empty));

                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Equal("RequestBodyRequired", await FirstErrorName(response));
            }
        }

        [Fact]
        public async Task A_cors_preflight_gets_the_allow_headers()
        {
            using (var client = ApiServer.CreateClient())
            {
                // An OPTIONS request with Origin and Access-Control-Request-Method is a CORS
                // preflight.
                var request = new HttpRequestMessage(HttpMethod.Options, "Info");
                request.Headers.Add("Origin", "http://example.com");
                request.Headers.Add("Access-Control-Request-Method", "GET");

                var response = await client.SendAsync(request);

                Assert.Equal("http://example.com", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
                // The allowed origin echoes the request's Origin and the allowed methods name the
                // requested GET.
                Assert.Equal("GET", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
            }
        }
    
        [Fact]
        public async Task With_https_only_an_http_request_is_refused()
        {
            // The extra registration provides HttpsOnlyConfiguration as IApiConfiguration, so the
            // server runs with HTTPS required while the test client still sends plain HTTP.
            using (var client = ApiServer.CreateClient(updateBuilder: b => b.RegisterInstance(new HttpsOnlyConfiguration()).As<IApiConfiguration>()))
            {
                var response = await client.GetAsync("Info");

                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Contains("HTTPS", await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// The settings of App.config with HttpsOnly set: a test can't change the appSettings of its own run.
        /// </summary>
        private class HttpsOnlyConfiguration : IApiConfiguration
        {
            /// <summary>
            /// The only setting that differs from an unconfigured install; the addresses are empty
            /// and the port is zero.
            /// </summary>
            public bool HttpsOnly => true;

            public string HomeName => "AccountRight";

            public string PublicAddressServer => string.Empty;

            public int PublicAddressPort => 0;

            public string InternalAddressServer => string.Empty;

            /// <summary>
            /// Returns an empty map, so no data centre can be named.
            /// </summary>
            public IDictionary<string, string> DataCentreMap => new Dictionary<string, string>();

            public IDictionary<string, string> DataCentreInternalMap => new Dictionary<string, string>();
        }
    }
}
