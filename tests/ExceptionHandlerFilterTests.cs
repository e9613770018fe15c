using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using NLog;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Filters;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Utilities;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    public class ExceptionHandlerFilterTests
    {
        public static IEnumerable<object[]> Exceptions()
        {
            yield return new object[] { new ResourceNotFoundException(ResourceNotFoundErrorCode.CompanyFileNotFound), HttpStatusCode.NotFound };
            yield return new object[] { new ResourceNotSupportedException(), HttpStatusCode.NotFound };
            yield return new object[] { new AccountRightNotInstalledException(), HttpStatusCode.NotImplemented };
            yield return new object[] { new ServerTemporarilyUnavailableException(new TimeoutException()), HttpStatusCode.ServiceUnavailable };
            yield return new object[] { new InternalServerErrorException(InternalServerErrorCode.CompanyFileLocked), HttpStatusCode.InternalServerError };
            yield return new object[] { new SecurityException("refused"), HttpStatusCode.Forbidden };
            yield return new object[] { new FormatException(), HttpStatusCode.BadRequest };
            yield return new object[] { new Microsoft.Data.OData.ODataException("bad $filter"), HttpStatusCode.BadRequest };
            yield return new object[] { new ArgumentNullException("id"), HttpStatusCode.BadRequest };
            yield return new object[] { new InvalidOperationException(), HttpStatusCode.InternalServerError };
        }

        private static HttpActionExecutedContext Raise(Exception exception)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/AccountRight/Info");
            request.SetConfiguration(new HttpConfiguration());
            var actionContext = new HttpActionContext(new HttpControllerContext { Request = request }, new ReflectedHttpActionDescriptor());
            var context = new HttpActionExecutedContext(actionContext, exception);

            var logger = (NLogWrapper)LogManager.GetLogger("NLogWrapper", typeof(NLogWrapper));
            new ExceptionHandlerFilter(new HuxleyLogger(logger)).OnException(context);
            return context;
        }

        [Theory]
        [MemberData(nameof(Exceptions))]
        public void Each_exception_gets_its_status_and_the_handled_header(Exception exception, HttpStatusCode expected)
        {
            var response = Raise(exception).Response;

            Assert.Equal(expected, response.StatusCode);
            Assert.Equal("V1.0", response.Headers.GetValues("x-valnevik-webapiexception").Single());
        }

        [Fact]
        public async Task A_validation_exception_answers_its_errors()
        {
            var exception = new ValidationException(new[] { new ValidationResult(ValidationErrorCodes.RequestBodyRequired, "body") });

            var response = Raise(exception).Response;

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("RequestBodyRequired", await response.Content.ReadAsStringAsync());
        }
    }
}
