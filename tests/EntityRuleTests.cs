/*
 * Unit tests for the building blocks behind the entity resources, run without an HTTP server:
 * next-page links computed from a request's query, absolute links built from route names and an
 * ApiRequestContext, link URIs filled into a nested object graph, MIME type detection from bytes,
 * and role policies loaded from XML. The link test wires a real HttpConfiguration with
 * ConfigureRoutes and attaches route data to the request, because UrlHelper needs both to resolve
 * route names. Policy tests call the loaded delegates directly with ClaimsPrincipal instances made
 * by the Principal helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Security.Claims;
using System.Web.Http;
using System.Web.Http.Routing;
using System.Xml;
using VALNEVIK.AccountRight.API.Core;
using VALNEVIK.AccountRight.API.Core.Auth;
using VALNEVIK.AccountRight.API.Core.Controllers;
using VALNEVIK.AccountRight.API.Core.Controllers.Version2;
using VALNEVIK.AccountRight.API.Core.Extensions;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.Examples;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// The rules the entity resources rest on: next-page links, links and claims policies.
    /// </summary>
    public class EntityRuleTests
    {
        /// <summary>
        /// Absolute address of the sample company file, with a trailing slash so resource paths can
        /// be appended.
        /// </summary>
        private const string CompanyFile = "http://localhost:8080/AccountRight/" + AccountRightInstall.ClearwaterTraders + "/";

        /// <summary>
        /// Gives the principal one Role claim per argument; the non-empty authentication type makes
        /// the identity authenticated, so with no arguments it is an authenticated principal with
        /// no claims.
        /// </summary>
        private static ClaimsPrincipal Principal(params string[] roles)
        {
            return new ClaimsPrincipal(new ClaimsIdentity(roles.Select(r => new Claim(ClaimTypes.Role, r)), "AccountRight"));
        }

        [Fact]
        public void The_next_page_link_skips_one_page_further_until_the_last()
        {
            // With $top=1 and $skip=1 out of 3 items, the next page skips 1 + 1 = 2; $orderby is
            // carried over, with its space percent-encoded.
            var request = new HttpRequestMessage(HttpMethod.Get, CompanyFile + "Sale/Invoice/?$top=1&$skip=1&$orderby=Amount desc");
            Assert.Equal(CompanyFile + "Sale/Invoice/?$top=1&$skip=2&$orderby=Amount%20desc", request.GetNextPageLink(3).AbsoluteUri);
            // With $skip=2 the next page would start at 3, which is not below the count of 3, so
            // there is no next page and the link is null.
            Assert.Null(new HttpRequestMessage(HttpMethod.Get, CompanyFile + "Sale/Invoice/?$top=1&$skip=2").GetNextPageLink(3));
        }

        [Fact]
        public void A_link_carries_only_the_values_its_route_names_at_the_public_or_data_centre_address()
        {
            // The public server and port replace the request's host in built links; DataCentreMap
            // swaps the host alone for a named data centre.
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
            // Route data matched from the configured routes lets UrlHelper resolve the route names
            // used below.
            request.SetRouteData(configuration.Routes.GetRouteData(request));
            var url = new UrlHelper(request);
            var id = Guid.NewGuid().ToString();

            // The id isn't part of the CompanyRoute template, so it is left out of the link rather
            // than added as a query value.
            Assert.Equal("http://api.example.com:8443/AccountRight/" + AccountRightInstall.ClearwaterTraders + "/company",
                url.RewriteUrlLink(context, "CompanyRoute", new { prefix = (string)null, controller = "Company", id }, null));
            // Naming the SYD data centre changes only the host; the public port 8443 is kept.
            Assert.Equal("http://syd.example.com:8443/AccountRight/" + AccountRightInstall.ClearwaterTraders + "/Sale/Invoice/" + id,
                url.RewriteUrlLink(context, "InvoiceRoute", new { controller = string.Empty, id }, "SYD"));

            var statement = new Statement { Invoices = new List<InvoiceLink> { new InvoiceLink { UID = Guid.Parse(id) } } };
            // Passing no data centre makes the invoice link inside the list use the public
            // address, as the first link did.
            EntityUriHelper.UpdateBaseLinkUri(statement, context, url, null);
            Assert.Equal("http://api.example.com:8443/AccountRight/" + AccountRightInstall.ClearwaterTraders + "/Sale/Invoice/" + id, statement.Invoices[0].Uri.AbsoluteUri);
        }

        [DataContract]
        private class Statement
        {
            public IList<InvoiceLink> Invoices { get; set; }
        }

        [Fact]
        public void A_tiff_is_known_by_its_byte_order_and_42()
        {
            Assert.Equal("image/tiff", new byte[] { 73, 73, 42, 0, 8, 0, 0, 0 }.GetMimeType());
            Assert.Equal("image/tiff", new byte[] { 77, 77, 0, 42, 0, 0, 0, 8 }.GetMimeType());
        }

        [Fact]
        public void A_policy_combines_claim_tests()
        {
            var xml = new XmlDocument();
            // GET is allowed for the Sales role, or for a principal holding both Purchases and
            // Administrator; the DELETE policy has no tests at all.
            xml.LoadXml("<policies><policy resource='Invoice' action='GET'><or><claim claimType='" + ClaimTypes.Role + "' claimValue='Sales'/>" +
                        "<and><claim claimType='" + ClaimTypes.Role + "' claimValue='Purchases'/><claim claimType='" + ClaimTypes.Role + "' claimValue='Administrator'/></and>" +
                        "</or></policy><policy resource='Invoice' action='DELETE'/></policies>");
            var policy = new AuthorisationPolicy();
            policy.Load(xml.SelectNodes("policies/policy"));
            // The key is looked up in lower case while the XML names Invoice and GET, so resource
            // and action match regardless of case.
            var read = policy.Policies[new ResourceAction("invoice", "get")];

            Assert.True(read(Principal("Sales")));
            Assert.True(read(Principal("Purchases", "Administrator")));
            // Purchases alone satisfies neither branch of the or, because the and needs
            // Administrator as well.
            Assert.False(read(Principal("Purchases")));
            // A policy without child tests lets through even a principal with no claims.
            Assert.True(policy.Policies[new ResourceAction("Invoice", "DELETE")](Principal()));
            xml.LoadXml("<policies><policy resource='Invoice' action='GET'><not/></policy></policies>");
            // A not element with nothing to negate can't be turned into a test, so loading fails
            // with a parse exception.
            Assert.Throws<AuthorisationPolicyParseException>(() => new AuthorisationPolicy().Load(xml.SelectNodes("policies/policy")));
        }
    }
}
