/*
 * Checks that ExceptionHandlerFilter turns exceptions into error responses: the status code for
 * each exception type, the marker header on every handled response, the JSON error list for
 * validation exceptions, and the rewording of OData parse errors. Raise builds the smallest
 * HttpActionExecutedContext the filter accepts, runs OnException on it, and returns the response
 * the filter put on the context. The theory takes its exception and expected status pairs from
 * Exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Microsoft.Data.OData;
using NLog;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Domain.Validation;
using VALNEVIK.AccountRight.API.Core.Filters;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Examples;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    public class ExceptionHandlerFilterTests
    {
        /// <summary>
        /// Each row pairs an exception with the status the filter must answer; the plain
        /// InvalidOperationException row shows how an exception type with no mapping of its own is
        /// answered.
        /// </summary>
        public static IEnumerable<object[]> Exceptions()
        {
            yield return new object[] { new ResourceNotSupportedException(), HttpStatusCode.NotFound };
            yield return new object[] { new AccountRightNotInstalledException(), HttpStatusCode.NotImplemented };
            yield return new object[] { new ServerTemporarilyUnavailableException(new TimeoutException()), HttpStatusCode.ServiceUnavailable };
            yield return new object[] { new InternalServerErrorException(InternalServerErrorCode.CompanyFileLocked), HttpStatusCode.InternalServerError };
            yield return new object[] { new FormatException(), HttpStatusCode.BadRequest };
            yield return new object[] { new ArgumentNullException("id"), HttpStatusCode.BadRequest };
            yield return new object[] { new InvalidOperationException(), HttpStatusCode.InternalServerError };
        }

        private static HttpResponseMessage Raise(Exception exception)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/AccountRight/Info");
            // The request needs a configuration so the filter can create a negotiated response
            // from it.
            request.SetConfiguration(new HttpConfiguration());
            var actionContext = new HttpActionContext(new HttpControllerContext { Request = request }, new ReflectedHttpActionDescriptor());
            var context = new HttpActionExecutedContext(actionContext, exception);

            // NLog's GetLogger with a logger type creates the logger as that type, which is why
            // the cast to NLogWrapper holds.
            var logger = (NLogWrapper)LogManager.GetLogger("NLogWrapper", typeof(NLogWrapper));
            new ExceptionHandlerFilter(new HuxleyLogger(logger)).OnException(context);
            return context.Response;
        }

        [Theory]
        [MemberData(nameof(Exceptions))]
        public void Each_exception_gets_its_status_and_the_handled_header(Exception exception, HttpStatusCode expected)
        {
            var response = Raise(exception);

            Assert.Equal(expected, response.StatusCode);
            // The header with value V1.0 marks a response as produced by the exception handler,
            // whatever the status.
            Assert.Equal("V1.0", response.Headers.GetValues("x-valnevik-webapiexception").Single());
        }

        [Fact]
        public async Task Data_contract_errors_answer_their_code_or_their_member()
        {
            var version = new Version(2019, 2);
            // Validating a null TaxCode gives the NullBody error and the rate of 150 gives an
            // error on Rate; Concat keeps that order, which the index checks below rely on.
            var exception = new DataContractValidationException(DataContractValidationExtensions.Validate<TaxCode>(null, version, "POST")
                .Concat(new TaxCode { Id = "EXP", Description = "Export", Rate = 150 }.Validate(version, "POST")));

            var errors = JObject.Parse(await Raise(exception).Content.ReadAsStringAsync())["Errors"];

            Assert.Equal("NullBody", (string)errors[0]["Name"]);
            // NullBody is reported by its numeric code, while the Rate error is reported by member
            // name in AdditionalDetails.
            Assert.Equal(4, (int)errors[0]["ErrorCode"]);
            Assert.Equal("ValidationError", (string)errors[1]["Name"]);
            Assert.Equal("Rate", (string)errors[1]["AdditionalDetails"]);
        }

        [Fact]
        public async Task An_odata_error_of_incompatible_types_is_reworded_and_another_is_to_be_checked()
        {
            // The message names two Edm types; the filter strips the Edm prefixes and rewrites it
            // as a plain comparison error.
            var incompatible = new ODataException("A binary operator with incompatible types was detected. Found operand types 'Edm.Decimal' and 'Edm.Boolean' for operator kind 'eq'.");

            var reworded = Raise(incompatible);
            // An OData message with no rewording of its own is passed on with a prompt to check
            // the query in front of it.
            var other = Raise(new ODataException("Expression expected"));

            Assert.Equal(HttpStatusCode.BadRequest, reworded.StatusCode);
            Assert.Equal("Can not compare type 'Decimal' to 'Boolean'.", (string)JObject.Parse(await reworded.Content.ReadAsStringAsync())["Errors"][0]["Message"]);
            Assert.Equal("Please check your OData query: Expression expected", (string)JObject.Parse(await other.Content.ReadAsStringAsync())["Errors"][0]["Message"]);
        }
    }
}
