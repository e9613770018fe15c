/*
 * Exercises writes that the HTTP tests can't make, calling controller proxies and an operation
 * controller directly against a temporary copy of the sample company file. Each test instance
 * copies the JSON company file to a unique temp path in the constructor and deletes it in Dispose;
 * xUnit makes a new instance per test, so no test sees another's changes. The proxies open the
 * copy through the _open factory with the Clerk credentials, and the operation test points the
 * request context's connection at the same copy. Validation failures are checked by the exception
 * type and by the error names or member names they carry.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Adapter;
using VALNEVIK.AccountRight.API.Core;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Controllers;
using VALNEVIK.AccountRight.API.Core.Controllers.Version2;
using VALNEVIK.AccountRight.API.Core.Domain.Validation;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.Examples;
using Xunit;
using ValidationException = VALNEVIK.AccountRight.API.Core.Base.ValidationException;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// Writes behind the licence check (which refuses every write over HTTP): the proxies the controllers use, built
    /// as the version AppDomain builds them, and an operation controller whose proxy the version AppDomain builds, with
    /// the adapter's repositories on a copy of a sample company file.
    /// </summary>
    [Collection("AccountRight install")]
    public class ProxyTests : IDisposable
    {
        private const string Invoice101 = "3b1f6c2e-8a44-4d0b-9a51-0c7e2d9f1a01";
        /// <summary>
        /// Absolute base address used for the URIs passed to the proxies and for the links they
        /// return.
        /// </summary>
        private static readonly string CompanyFile = ApiServer.Home + AccountRightInstall.ClearwaterTraders + "/";

        /// <summary>
        /// Shared by every proxy and by the operation controller; the domain token picks the
        /// version the proxies work against.
        /// </summary>
        private readonly ApiRequestContext _context = new ApiRequestContext(InstallationContext.HostedOnLocalhost)
        {
            HomeName = "AccountRight",
            HuxleyDomainToken = HuxleyDomainToken.V2019_2
        };

        /// <summary>
        /// A fresh Guid in the name keeps copies from different test instances apart.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "accountright-proxy-tests-" + Guid.NewGuid() + ".json");
        private readonly Func<IApiCompanyFile> _open;

        /// <summary>
        /// The install is supplied by xUnit as the fixture of the collection named on the class.
        /// </summary>
        public ProxyTests(AccountRightInstall install)
        {
            File.Copy(Path.Combine(install.LibraryFolder, "ClearwaterTraders.json"), _path);
            // The factory is handed to the proxies, which open the copy themselves whenever they
            // need it.
            _open = () => ApiCompanyFile.Open(_path, "Clerk", "clerk-pass");
        }

        public void Dispose()
        {
            File.Delete(_path);
        }

        private static OperationContext Operation(string method, string id = null)
        {
            // A null id stays null; any other value is parsed as a Guid.
            return new OperationContext { HttpMethod = method, Id = id == null ? (Guid?)null : new Guid(id) };
        }

        private static string ErrorName(Action write)
        {
            // Asserts the write throws exactly one validation result and returns its error name.
            return Assert.Throws<ValidationException>(write).ValidationResults.Single().Error.Name;
        }

        [Fact]
        public void Invoices_are_saved_updated_and_deleted_through_the_version2_proxy()
        {
            var proxy = new DocumentMutableControllerProxy<Invoice>(_context, _open, new InvoiceRepository());
            var uri = new Uri(CompanyFile + "Sale/Invoice/");
            bool isNew;
            Uri location;

            // A POST without UID creates the invoice; the returned JSON carries the new UID and
            // the location is the collection URI plus that UID.
            var saved = JObject.Parse(proxy.SaveOrUpdate(uri, "{\"Number\":\"00000104\",\"Date\":\"2019-08-01\",\"CustomerName\":\"Dune Surf\",\"Amount\":99}",
                true, EntityFormat.JSON, Operation("POST"), out isNew, out location));
            var id = (string)saved["UID"];
            Assert.Equal(new Uri(CompanyFile + "Sale/Invoice/" + id), location);

            // The saved JSON, now carrying its UID, is sent back with only Amount changed, so the
            // PUT updates the same invoice.
            saved["Amount"] = 120;
            // The collection URI ends in a slash, so resolving the id against it appends the id
            // instead of replacing the last segment.
            proxy.SaveOrUpdate(new Uri(uri, id), saved.ToString(), true, EntityFormat.JSON, Operation("PUT", id), out isNew, out location);
            DateTime? lastModified;
            Assert.Equal(120m, (decimal)JObject.Parse(proxy.Get(new Uri(uri, id), id, true, EntityFormat.JSON, out lastModified))["Amount"]);
            Assert.NotNull(lastModified);

            proxy.Delete(id, Operation("DELETE"));
            // After the delete, a Get of the same id no longer finds it.
            Assert.Throws<ResourceNotFoundException>(() => proxy.Get(new Uri(uri, id), id, true, EntityFormat.JSON, out lastModified));
        }

        [Fact]
        public void Invoice_writes_are_refused_without_a_body_with_a_uid_mismatch_or_against_the_data_annotations()
        {
            var proxy = new MutableControllerProxy<Invoice>(_context, _open, new InvoiceRepository());
            var uri = new Uri(CompanyFile + "Sale/Invoice/" + Invoice101);
            bool isNew;
            Uri location;

            // A body of JSON null is refused with NullBody before any other check.
            Assert.Equal("NullBody", ErrorName(() => proxy.SaveOrUpdate(uri, "null", true, EntityFormat.JSON, Operation("POST"), out isNew, out location)));
            // The UID in the body differs from the id of the operation, so the write is refused as
            // a mismatch.
            Assert.Equal("UidMismatch", ErrorName(() => proxy.SaveOrUpdate(uri, "{\"UID\":\"" + Guid.NewGuid() + "\",\"Number\":\"1\",\"CustomerName\":\"A\"}",
                true, EntityFormat.JSON, Operation("PUT", Invoice101), out isNew, out location)));
            var annotation = Assert.Throws<ValidationException>(() => proxy.SaveOrUpdate(uri, "{\"UID\":\"" + Invoice101 + "\",\"Number\":\"00000101-too-long\"}",
                true, EntityFormat.JSON, Operation("PUT", Invoice101), out isNew, out location));
            // The body misses CustomerName and has a Number that is too long; the two errors are
            // sorted by name since their order isn't fixed.
            Assert.Equal(new[] { "CustomerName", "Number" }, annotation.ValidationResults.Select(r => r.Error.AdditionalDetails).OrderBy(f => f));
        }

        [Fact]
        public async Task The_operation_controller_posts_to_the_adapters_operation_in_the_version_appdomain()
        {
            var configuration = new HttpConfiguration();
            // Configure builds the full dependency container, so the controller below gets the
            // same services the server would use.
            configuration.Configure(new ApiExecutionContext { InstallationContext = InstallationContext.HostedOnLocalhost });
            using (var scope = configuration.DependencyResolver.BeginScope())
            {
                _context.ConnectionContext = new CompanyFileConnectionContext { DatabaseName = _path, Username = "Clerk", Password = "clerk-pass" };
                // A new controller is made for each body because each call needs its own request
                // with that body.
                Func<string, CustomerPaymentController> post = body => new CustomerPaymentController((IApiConfiguration)scope.GetService(typeof(IApiConfiguration)), _context,
                    (IHuxleyDomainManager)scope.GetService(typeof(IHuxleyDomainManager)), (IApiRequestLogWriter)scope.GetService(typeof(IApiRequestLogWriter)))
                {
                    Configuration = configuration,
                    Request = new HttpRequestMessage(HttpMethod.Post, CompanyFile + "Sale/CustomerPayment/CalculateDiscountsFees")
                    {
                        Content = new StringContent(body, Encoding.UTF8, "application/json")
                    }
                };

                // Posting an invoice reference and a payment date returns the discount, the
                // balance due and the invoice with its URI filled in.
                var response = JObject.Parse(await (await post("{\"Invoice\":{\"UID\":\"" + Invoice101 + "\"},\"PaymentDate\":\"2019-07-08\"}").Post()).Content.ReadAsStringAsync());

                Assert.Equal(27.50m, (decimal)response["Discount"]);
                Assert.Equal(1072.50m, (decimal)response["BalanceDue"]);
                Assert.Equal(CompanyFile + "Sale/Invoice/" + Invoice101, (string)response["Invoice"]["URI"]);
                // An empty body is refused as a whole, before any member is checked.
                await Assert.ThrowsAsync<ValidationException>(() => post("").Post());
                // A body without Invoice fails data contract validation on that member.
                var invalid = await Assert.ThrowsAsync<DataContractValidationException>(() => post("{\"PaymentDate\":\"2019-07-08\"}").Post());
                Assert.Equal("Invoice", invalid.ValidationResults.Single().MemberNames.Single());
            }
        }

        [Fact]
        public void Tax_codes_are_saved_validated_and_deleted_through_the_version1_proxy()
        {
            // The Version1 proxy takes no URI-generation flag and locates tax codes by their Id
            // instead of a Guid.
            var proxy = new Core.Controllers.Version1.MutableControllerProxy<TaxCode>(_context, _open, new TaxCodeRepository());
            var uri = new Uri(CompanyFile + "TaxCode/");
            bool isNew;
            Uri location;

            proxy.SaveOrUpdate(uri, "{\"Id\":\"EXP\",\"Description\":\"Export\",\"Rate\":0}", EntityFormat.JSON, Operation("POST"), out isNew, out location);
            Assert.Equal(new Uri(uri, "EXP"), location);
            var invalid = Assert.Throws<DataContractValidationException>(() =>
                proxy.SaveOrUpdate(uri, "{\"Id\":\"EXP\",\"Description\":\"Export\",\"Rate\":150}", EntityFormat.JSON, Operation("PUT"), out isNew, out location));
            Assert.Equal("Rate", invalid.ValidationResults.Single().MemberNames.Single());

            proxy.Delete("EXP");
            // The delete is checked through the range's Count instead of a Get of EXP.
            Assert.Equal(4, (int)JObject.Parse(proxy.GetRange(uri, EntityFormat.JSON))["Count"]);
        }
    }
}
