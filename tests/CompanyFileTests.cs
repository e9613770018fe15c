/*
 * End-to-end tests of the company file API against the shared AccountRightInstall fixture, which
 * provides the sample library and the registered 2019.2 client install. Most tests open an
 * in-memory client from ApiServer, send one request and check the status code, headers or JSON
 * body: the library listing, the resource list of a file, the accepted and refused credential
 * forms, and the error statuses. The last two tests call the version and resource mapping methods
 * directly, with no HTTP.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Core.Controllers.Version0;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// xUnit creates the AccountRightInstall fixture once for this collection before any test runs,
    /// and runs tests in the same collection one after another, so they all see the same registry
    /// and library.
    /// </summary>
    [Collection("AccountRight install")]
    public class CompanyFileTests
    {
        /// <summary>
        /// Relative to ApiServer.Home, this resolves to Home + id + "/", and resource paths are
        /// appended after it.
        /// </summary>
        private const string Clearwater = AccountRightInstall.ClearwaterTraders + "/";

        [Fact]
        public async Task The_library_lists_the_sample_company_files_with_their_uris()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The request carries no credentials, and GetStringAsync throws on any non-success
                // status, which fails the test.
                var files = JArray.Parse(await client.GetStringAsync(""));

                var clearwater = files.Single(f => (string)f["Id"] == AccountRightInstall.ClearwaterTraders);
                Assert.Equal("Clearwater Traders Pty Ltd", (string)clearwater["Name"]);
                Assert.Equal("2019.2", (string)clearwater["ProductVersion"]);
                // A file's Uri is absolute: Home followed by the id, with no trailing slash.
                Assert.Equal(ApiServer.Home + AccountRightInstall.ClearwaterTraders, (string)clearwater["Uri"]);
                Assert.Contains(files, f => (string)f["Id"] == AccountRightInstall.HarbourBakery);
            }
        }

        [Fact]
        public async Task A_company_file_lists_the_resources_of_the_requested_api_version()
        {
            using (var client = ApiServer.CreateClient())
            {
                var request = ApiServer.Request(HttpMethod.Get, Clearwater);
                // The version header selects the v2 resource set; the expected URIs are concrete,
                // with no "{id}" templates.
                request.Headers.Add("x-myobapi-version", "v2");

                var response = await client.SendAsync(request);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                var resources = JArray.Parse(await response.Content.ReadAsStringAsync());
                var invoice = resources.Single(r => (string)r["Name"] == "SaleInvoice");
                Assert.Equal(ApiServer.Home + Clearwater + "Sale/Invoice/", (string)invoice["Uri"]);
                Assert.DoesNotContain(resources, r => ((string)r["Uri"]).Contains("{id}"));
            }
        }

        [Fact]
        public async Task Basic_and_query_credentials_are_accepted_like_the_cftoken()
        {
            using (var client = ApiServer.CreateClient())
            {
                var basic = new HttpRequestMessage(HttpMethod.Get, Clearwater);
                // The Authorization Basic header carries the same Base64 "user:password" value as
                // the cftoken header.
                basic.Headers.Authorization = new AuthenticationHeaderValue("Basic", ApiServer.Token("Clerk", "clerk-pass"));
                Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(basic)).StatusCode);

                // The credentials go in the query string; an empty password is passed as
                // "password=".
                var query = await client.GetAsync(Clearwater + "?username=Administrator&password=");
                Assert.Equal(HttpStatusCode.OK, query.StatusCode);
            }
        }

        [Fact]
        public async Task A_wrong_password_is_refused_with_a_basic_challenge()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The wrong password is sent in the cftoken header; the answer must hold exactly
                // one WWW-Authenticate challenge, and its scheme must be Basic.
                var response = await client.SendAsync(ApiServer.Request(HttpMethod.Get, Clearwater, "Clerk", "wrong"));

                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                Assert.Equal("Basic", response.Headers.WwwAuthenticate.Single().Scheme);
            }
        }

        [Fact]
        public async Task Another_authorization_scheme_is_refused_with_an_error_list()
        {
            using (var client = ApiServer.CreateClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, Clearwater);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "x");

                var response = await client.SendAsync(request);

                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                // The body is a JSON object whose "Errors" array names the refused scheme in its
                // first entry.
                var errors = JObject.Parse(await response.Content.ReadAsStringAsync())["Errors"];
                Assert.Equal("InvalidCompanyFileTokenOrAuthorizationHeaderScheme", (string)errors[0]["Name"]);
            }
        }

        [Fact]
        public async Task An_unknown_company_file_is_not_found_and_one_without_install_is_not_implemented()
        {
            using (var client = ApiServer.CreateClient())
            {
                // A new random Guid matches no file in the library, so 404 is expected.
                var unknown = await client.SendAsync(ApiServer.Request(HttpMethod.Get, Guid.NewGuid() + "/"));
                Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);

                // Harbour Bakery is in the library, but the fixture registers only the 2019.2
                // client install; the test expects 501 for it.
                var notInstalled = await client.SendAsync(ApiServer.Request(HttpMethod.Get, AccountRightInstall.HarbourBakery + "/", "Administrator", ""));
                Assert.Equal(HttpStatusCode.NotImplemented, notInstalled.StatusCode);
            }
        }

        [Fact]
        public async Task A_method_not_allowed_route_answers_405()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The path is expected to give 405 for GET, not 404.
                var response = await client.SendAsync(ApiServer.Request(HttpMethod.Get, Clearwater + "Sale/CustomerPayment/CalculateDiscountsFees"));

                Assert.Equal(HttpStatusCode.MethodNotAllowed, response.StatusCode);
            }
        }

        [Fact]
        public void A_product_version_maps_to_the_token_of_its_major_and_minor_version()
        {
            // Only major and minor count: "2019.2.1" gives V2019_2, and "2012.1" has no token, so
            // the result is null.
            Assert.Equal(HuxleyDomainToken.V2019_2, HuxleyDomainTokenExtensions.GetTokenByProductVersion("2019.2.1"));
            Assert.Null(HuxleyDomainTokenExtensions.GetTokenByProductVersion("2012.1"));
        }

        [Fact]
        public void Resources_are_available_by_api_version_product_version_and_country()
        {
            // All three calls use API version 2; they differ only in country (Australia versus GB)
            // or product version (2016.3 versus 2013.3). TaxCodeSummary is expected only for
            // Australia at 2016.3, and every Australian entry must report "v2".
            var australia = VersionMapController.ResourceAvailabilitiesCheck(2, new Version("2016.3"), CountryCode.Australia).ToList();
            var britain = VersionMapController.ResourceAvailabilitiesCheck(2, new Version("2016.3"), CountryCode.GB).ToList();
            var older = VersionMapController.ResourceAvailabilitiesCheck(2, new Version("2013.3"), CountryCode.Australia).ToList();

            Assert.Contains(australia, r => r.ResourcePath == "/Report/TaxCodeSummary");
            Assert.DoesNotContain(britain, r => r.ResourcePath == "/Report/TaxCodeSummary");
            Assert.DoesNotContain(older, r => r.ResourcePath == "/Report/TaxCodeSummary");
            Assert.All(australia, r => Assert.Equal("v2", r.Version));
        }
    }
}
