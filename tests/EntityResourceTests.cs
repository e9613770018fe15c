/*
 * Integration tests that send HTTP requests through the in-process API server to one sample
 * company file and check the status codes, headers and JSON or PDF bodies that come back. Each
 * test opens its own client from ApiServer.CreateClient and disposes it at the end. Responses are
 * parsed with Newtonsoft's JObject, so assertions read fields by name. The collection attribute
 * puts the class in the same xUnit collection as the other install-dependent tests, so none of
 * them run in parallel with it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// The example's resources over HTTP: a Version2 document resource (Sale/Invoice), a read-only one (Company),
    /// a Version1 one (TaxCode) and an operation (Sale/CustomerPayment/CalculateDiscountsFees).
    /// </summary>
    [Collection("AccountRight install")]
    public class EntityResourceTests
    {
        /// <summary>
        /// Ends in a slash so an invoice id or a query string can be appended directly, as the
        /// tests below do.
        /// </summary>
        private const string Invoices = AccountRightInstall.ClearwaterTraders + "/Sale/Invoice/";
        private const string Invoice101 = "3b1f6c2e-8a44-4d0b-9a51-0c7e2d9f1a01";

        [Fact]
        public async Task A_page_of_invoices_has_one_item_the_next_page_link_and_the_count()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The inner await sends the request and the outer one reads its body, so the whole
                // first page is parsed in one expression.
                var page = JObject.Parse(await (await client.SendAsync(ApiServer.Request(HttpMethod.Get, Invoices + "?$top=1"))).Content.ReadAsStringAsync());

                Assert.Equal(Invoice101, (string)page["Items"].Single()["UID"]);
                // With $top=1 and no $skip, the next page starts at 1, so the link is the same
                // query with $skip=1 added, made absolute with the server's home address.
                Assert.Equal(ApiServer.Home + Invoices + "?$top=1&$skip=1", (string)page["NextPageLink"]);
                // Count is the total of matching invoices (3), not the number on this page (1).
                Assert.Equal(3, (int)page["Count"]);
            }
        }

        [Fact]
        public async Task An_invoice_has_its_uri_etag_and_last_modified_and_is_not_modified_for_its_etag()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The response itself is kept, not just its body, because its ETag and
                // Last-Modified headers are checked below.
                var response = await client.SendAsync(ApiServer.Request(HttpMethod.Get, Invoices + Invoice101));
                var invoice = JObject.Parse(await response.Content.ReadAsStringAsync());

                Assert.Equal(ApiServer.Home + Invoices + Invoice101, (string)invoice["URI"]);
                Assert.Equal(new DateTimeOffset(2019, 7, 1, 9, 30, 0, TimeSpan.Zero), response.Content.Headers.LastModified);
                var again = ApiServer.Request(HttpMethod.Get, Invoices + Invoice101);
                // Sending back the ETag from the first answer as If-None-Match makes the server
                // answer 304 for an invoice that hasn't changed in between.
                again.Headers.IfNoneMatch.Add(response.Headers.ETag);
                Assert.Equal(HttpStatusCode.NotModified, (await client.SendAsync(again)).StatusCode);
            }
        }

        [Fact]
        public async Task A_malformed_invoice_id_or_query_value_is_a_bad_request_and_an_unknown_id_is_not_found()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The id is passed as a query value here, and a value that doesn't parse as a Guid
                // is refused with an InvalidIdentifier error.
                var malformed = await client.SendAsync(ApiServer.Request(HttpMethod.Get, Invoices + "?id=not-a-guid"));
                // A query value that can't bind to its parameter type is reported with the
                // parameter's name in AdditionalDetails of the first error.
                var invalidModel = await client.SendAsync(ApiServer.Request(HttpMethod.Get, Invoices + "?generateUris=not-a-bool"));
                // A freshly generated Guid matches no stored invoice, so the lookup ends in 404.
                var unknown = await client.SendAsync(ApiServer.Request(HttpMethod.Get, Invoices + Guid.NewGuid()));

                Assert.Equal(HttpStatusCode.BadRequest, malformed.StatusCode);
                Assert.Contains("InvalidIdentifier", await malformed.Content.ReadAsStringAsync());
                Assert.Equal(HttpStatusCode.BadRequest, invalidModel.StatusCode);
                Assert.Equal("generateUris", (string)JObject.Parse(await invalidModel.Content.ReadAsStringAsync())["Errors"][0]["AdditionalDetails"]);
                Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            }
        }

        [Fact]
        public async Task An_invoice_prints_as_a_pdf_of_its_text()
        {
            using (var client = ApiServer.CreateClient())
            {
                var request = ApiServer.Request(HttpMethod.Get, Invoices + Invoice101);
                // Asking for application/pdf in Accept selects the PDF output instead of JSON for
                // the same URI.
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/pdf"));

                var response = await client.SendAsync(request);
                // ISO-8859-1 turns each byte into exactly one character, so the binary PDF can be
                // searched as text without any byte being lost or merged.
                var pdf = Encoding.GetEncoding("ISO-8859-1").GetString(await response.Content.ReadAsByteArrayAsync());

                Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
                Assert.StartsWith("%PDF", pdf);
                // PDF text strings sit in parentheses, so the invoice's heading appears in the
                // file literally in this form.
                Assert.Contains("(Tax Invoice 00000101)", pdf);
            }
        }

        [Fact]
        public async Task The_read_only_company_is_served_to_the_roles_its_policy_allows_only()
        {
            using (var client = ApiServer.CreateClient())
            {
                // Only this request passes the Administrator arguments; the one below uses the
                // defaults and is refused.
                var administrator = await client.SendAsync(ApiServer.Request(HttpMethod.Get, AccountRightInstall.ClearwaterTraders + "/Company/", "Administrator", ""));
                var clerk = await client.SendAsync(ApiServer.Request(HttpMethod.Get, AccountRightInstall.ClearwaterTraders + "/Company/"));

                Assert.Equal("Clearwater Traders Pty Ltd", (string)JObject.Parse(await administrator.Content.ReadAsStringAsync())["Name"]);
                // The default caller is authenticated but its role isn't in the Company resource's
                // policy, so the answer is 403 rather than 401.
                Assert.Equal(HttpStatusCode.Forbidden, clerk.StatusCode);
            }
        }

        [Fact]
        public async Task Version1_tax_codes_apply_filter_orderby_and_top_and_refuse_an_unknown_property()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The filter keeps tax codes with a positive rate, the order puts the largest Id
                // first, and $top keeps one of them.
                var uri = AccountRightInstall.ClearwaterTraders + "/TaxCode/?$filter=Rate gt 0&$orderby=Id desc&$top=1";
                var page = JObject.Parse(await (await client.SendAsync(ApiServer.Request(HttpMethod.Get, uri))).Content.ReadAsStringAsync());

                Assert.Equal("GST", (string)page["Items"].Single()["Id"]);
                Assert.Equal(ApiServer.Home + AccountRightInstall.ClearwaterTraders + "/TaxCode/GST", (string)page["Items"][0]["URI"]);
                // Count reports both codes that pass the filter even though only one is on the
                // page.
                Assert.Equal(2, (int)page["Count"]);

                // Colour isn't a property of a tax code, so the OData query is refused before any
                // data is read.
                var unknownProperty = await client.SendAsync(ApiServer.Request(HttpMethod.Get, AccountRightInstall.ClearwaterTraders + "/TaxCode/?$filter=Colour eq 'red'"));
                Assert.Equal(HttpStatusCode.BadRequest, unknownProperty.StatusCode);
                Assert.Contains("The property 'Colour' is not an expected property.", await unknownProperty.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public async Task A_write_over_http_is_refused_because_the_company_file_is_readonly()
        {
            using (var client = ApiServer.CreateClient())
            {
                // A PUT with an empty JSON object is enough, since the refusal comes from the
                // read-only company file, not from the body.
                var request = ApiServer.Request(HttpMethod.Put, Invoices + Invoice101);
                request.Content = new StringContent("{}", Encoding.UTF8, "application/json");

                var response = await client.SendAsync(request);

                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Contains("CompanyFile is readonly", await response.Content.ReadAsStringAsync());
            }
        }
    }
}
