using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.Routing;
using System.Xml;
using Microsoft.Data.OData;
using NLog;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Adapter;
using VALNEVIK.AccountRight.API.Core;
using VALNEVIK.AccountRight.API.Core.Auth;
using VALNEVIK.AccountRight.API.Core.Controllers;
using VALNEVIK.AccountRight.API.Core.Domain.Validation;
using VALNEVIK.AccountRight.API.Core.Filters;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.Examples;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// The rules the entity resources rest on: paging, OData queries, links, validation errors and claims policies.
    /// </summary>
    [Collection("AccountRight install")]
    public class EntityRuleTests
    {
        private const string CompanyFile = "http://localhost:8080/AccountRight/" + AccountRightInstall.ClearwaterTraders + "/";

        private static readonly TaxCode[] TaxCodes =
        {
            new TaxCode { Id = "GST", Rate = 10 }, new TaxCode { Id = "FRE", Rate = 0 }, new TaxCode { Id = "N-T", Rate = 0 }
        };

        private readonly AccountRightInstall _install;

        public EntityRuleTests(AccountRightInstall install)
        {
            _install = install;
        }

        private static ClaimsPrincipal Principal(params string[] roles)
        {
            return new ClaimsPrincipal(new ClaimsIdentity(roles.Select(r => new Claim(ClaimTypes.Role, r)), "AccountRight"));
        }

        [Fact]
        public void A_page_reports_the_count_of_its_filter_and_links_the_next_page_until_the_last()
        {
            var context = new ApiRequestContext(InstallationContext.HostedOnLocalhost);
            var repository = new InvoiceRepository();
            repository.SetApiRequestContext(context);

            using (var companyFile = ApiCompanyFile.Open(Path.Combine(_install.LibraryFolder, "ClearwaterTraders.json"), "Clerk", "clerk-pass"))
            {
                var filter = "Date gt datetime'2019-07-02T00:00:00' and CustomerName ne 'O''Brien' or UID eq guid'3b1f6c2e-8a44-4d0b-9a51-0c7e2d9f1a01'";
                var page = repository.GetRange(companyFile, 1, 1, new Dictionary<string, string> { { "$filter", filter }, { "$orderby", "Amount desc" }, { "$top", "1" } });
                Assert.Equal("00000101", page.Single().Number);
            }

            Assert.Equal("3", context.InlineCountUriParameter);
            var request = new HttpRequestMessage(HttpMethod.Get, CompanyFile + "Sale/Invoice/?$top=1&$skip=1&$orderby=Amount desc");
            Assert.Equal(CompanyFile + "Sale/Invoice/?$top=1&$skip=2&$orderby=Amount%20desc", request.GetNextPageLink(3).AbsoluteUri);
            Assert.Null(new HttpRequestMessage(HttpMethod.Get, CompanyFile + "Sale/Invoice/?$top=1&$skip=2").GetNextPageLink(3));
        }

        [Fact]
        public void An_odata_query_filters_sorts_and_pages_and_counts_what_its_filter_matches()
        {
            long count;
            var uri = new Uri(CompanyFile + "TaxCode/?$filter=Rate eq 0 or Id eq 'XYZ'&$orderby=Id desc&$skip=1&$top=1");

            var result = TaxCodes.AsQueryable().ApplyODataFilter(uri, out count).ToList();

            Assert.Equal("FRE", result.Single().Id);
            Assert.Equal(2, count);
            Assert.Equal("Could not find a property named 'Colour' on type 'TaxCode'.",
                Assert.Throws<ODataException>(() => TaxCodes.AsQueryable().ApplyODataFilter(new Uri(CompanyFile + "TaxCode/?$filter=Colour eq 'red'"), out count)).Message);
            Assert.Equal("A binary operator with incompatible types was detected. Found operand types 'Edm.Decimal' and 'Edm.Boolean' for operator kind 'eq'.",
                Assert.Throws<ODataException>(() => TaxCodes.AsQueryable().ApplyODataFilter(new Uri(CompanyFile + "TaxCode/?$filter=Rate eq true"), out count)).Message);
        }

        [Fact]
        public void A_link_carries_only_the_values_its_route_names_at_the_public_or_data_centre_address()
        {
            var context = new ApiRequestContext(InstallationContext.HostedOnLocalhost)
            {
                HomeName = "AccountRight",
                PublicAddressServer = "api.example.com",
                PublicAddressPort = 8443,
                DataCentreMap = new Dictionary<string, string> { { "SYD", "syd.example.com" } }
            };
            var configuration = new HttpConfiguration();
            configuration.ConfigureRoutes(context);
            var request = new HttpRequestMessage(HttpMethod.Get, CompanyFile + "Company/");
            request.SetConfiguration(configuration);
            request.SetRouteData(configuration.Routes.GetRouteData(request));
            var url = new UrlHelper(request);
            var id = Guid.NewGuid().ToString();

            Assert.Equal("http://api.example.com:8443/AccountRight/" + AccountRightInstall.ClearwaterTraders + "/company",
                url.RewriteUrlLink(context, "CompanyRoute", new { prefix = (string)null, controller = "Company", id }, null));
            Assert.Equal("http://syd.example.com:8443/AccountRight/" + AccountRightInstall.ClearwaterTraders + "/Sale/Invoice/" + id,
                url.RewriteUrlLink(context, "InvoiceRoute", new { controller = string.Empty, id }, "SYD"));
        }

        [Fact]
        public async Task Data_contract_errors_cross_the_appdomain_and_answer_their_code_or_their_member()
        {
            var version = new Version(2019, 2);
            var exception = new DataContractValidationException(DataContractValidationExtensions.Validate<TaxCode>(null, version, "POST")
                .Concat(new TaxCode { Id = "EXP", Description = "Export", Rate = 150 }.Validate(version, "POST")));
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, exception);
                stream.Position = 0;
                exception = (DataContractValidationException)new BinaryFormatter().Deserialize(stream);
            }

            var request = new HttpRequestMessage(HttpMethod.Post, CompanyFile + "TaxCode/");
            request.SetConfiguration(new HttpConfiguration());
            var context = new HttpActionExecutedContext(new HttpActionContext(new HttpControllerContext { Request = request }, new ReflectedHttpActionDescriptor()), exception);
            new ExceptionHandlerFilter(new HuxleyLogger((NLogWrapper)LogManager.GetLogger("NLogWrapper", typeof(NLogWrapper)))).OnException(context);
            var errors = JObject.Parse(await context.Response.Content.ReadAsStringAsync())["Errors"];

            Assert.Equal("NullBody", (string)errors[0]["Name"]);
            Assert.Equal(4, (int)errors[0]["ErrorCode"]);
            Assert.Equal("ValidationError", (string)errors[1]["Name"]);
            Assert.Equal("Rate", (string)errors[1]["AdditionalDetails"]);
        }

        [Fact]
        public void A_policy_combines_claim_tests_and_the_embedded_policies_let_only_administrators_read_the_company()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<policies><policy resource='Invoice' action='GET'><or><claim claimType='" + ClaimTypes.Role + "' claimValue='Sales'/>" +
                        "<and><claim claimType='" + ClaimTypes.Role + "' claimValue='Purchases'/><claim claimType='" + ClaimTypes.Role + "' claimValue='Administrator'/></and>" +
                        "</or></policy><policy resource='Invoice' action='DELETE'/></policies>");
            var policy = new AuthorisationPolicy();
            policy.Load(xml.SelectNodes("policies/policy"));
            var read = policy.Policies[new ResourceAction("invoice", "get")];

            Assert.True(read(Principal("Sales")));
            Assert.True(read(Principal("Purchases", "Administrator")));
            Assert.False(read(Principal("Purchases")));
            Assert.True(policy.Policies[new ResourceAction("Invoice", "DELETE")](Principal()));
            xml.LoadXml("<policies><policy resource='Invoice' action='GET'><not/></policy></policies>");
            Assert.Throws<AuthorisationPolicyParseException>(() => new AuthorisationPolicy().Load(xml.SelectNodes("policies/policy")));

            var company = AuthorisationPolicy.GetInstance().Policies[new ResourceAction("Company", "GET")];
            Assert.True(company(Principal("Administrator")));
            Assert.False(company(Principal("Sales", "Purchases")));
        }
    }
}
