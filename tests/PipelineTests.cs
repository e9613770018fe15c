using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// The message handlers that ConfigurationExtension.Configure puts in front of every controller.
    /// </summary>
    public class PipelineTests
    {
        private const string CompanyFileId = "6f8a2c1e-2b3c-4d5e-8f90-123456789abc";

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
                var response = await client.GetAsync(CompanyFileId + "/");

                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                Assert.Equal("Basic", response.Headers.WwwAuthenticate.Single().Scheme);
            }
        }

        [Fact]
        public async Task A_put_without_a_body_is_refused()
        {
            using (var client = ApiServer.CreateClient())
            {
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
                var request = new HttpRequestMessage(HttpMethod.Options, "Info");
                request.Headers.Add("Origin", "http://example.com");
                request.Headers.Add("Access-Control-Request-Method", "GET");

                var response = await client.SendAsync(request);

                Assert.Equal("http://example.com", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
                Assert.Equal("GET", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
            }
        }
    }
}
