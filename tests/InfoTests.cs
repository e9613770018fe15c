/*
 * Checks the Info resource through the in-process server: the JSON body with its resource map, the
 * request id and elapsed headers added to responses, the XML answer chosen by the format query
 * value, the HTML answer chosen by an Accept of text/html, and the HTML escaping of entity values.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Core.Formatters;
using VALNEVIK.AccountRight.API.Examples;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    public class InfoTests
    {
        [Fact]
        public async Task Info_lists_the_build_and_the_resource_map()
        {
            using (var client = ApiServer.CreateClient())
            {
                var response = await client.GetAsync("Info");

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                // Both headers are present on Info, a resource that needs no company file or
                // credentials.
                Assert.True(response.Headers.Contains("x-myobapi-requestid"));
                Assert.True(response.Headers.Contains("x-myobapi-elapsed"));
                var info = JObject.Parse(await response.Content.ReadAsStringAsync());
                // The map lists the Sale/Invoice resource under v2, matching the Version2
                // controller behind it.
                Assert.Contains(info["Resources"], r => (string)r["ResourcePath"] == "/Sale/Invoice/" && (string)r["Version"] == "v2");
            }
        }

        [Fact]
        public async Task Info_answers_xml_for_the_format_switch_and_html_for_a_browser()
        {
            using (var client = ApiServer.CreateClient())
            {
                // The format query value overrides content negotiation, so XML comes back without
                // any Accept header.
                var xml = await client.GetAsync("Info?format=xml");
                Assert.Equal("application/xml", xml.Content.Headers.ContentType.MediaType);
                Assert.StartsWith("<VersionInfo", await xml.Content.ReadAsStringAsync());

                var request = new HttpRequestMessage(HttpMethod.Get, "Info");
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("text/html"));
                var html = await client.SendAsync(request);
                Assert.Equal("text/html", html.Content.Headers.ContentType.MediaType);
                Assert.Contains("<table", await html.Content.ReadAsStringAsync());

                var invoice = new MemoryStream();
                // ToHtml writes the entity as an HTML table; the ampersand and angle brackets in
                // the name must be escaped so they appear as text.
                new Invoice { CustomerName = "Bread & Butter <Wholesale>" }.ToHtml(invoice);
                Assert.Contains("<td>Bread &amp; Butter &lt;Wholesale&gt;</td>", Encoding.UTF8.GetString(invoice.ToArray()));
            }
        }
    }
}
