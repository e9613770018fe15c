/*
 * Converts exceptions thrown by Web API actions into HTTP responses. OnException tests the
 * exception against a fixed chain of types and hands it to one private handler, which writes
 * actionExecutedContext.Response. It then puts a marker header on that response. Handlers differ
 * in status code, in whether they log through the injected IServiceLogWriter, and in whether the
 * body is an ErrorList, the bare exception message or empty. Types with no dedicated branch fall
 * back to the Mappings table, which matches the exact runtime type. Anything left over becomes a
 * logged 500 with no body.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Http.Filters;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Domain.Exceptions;
using VALNEVIK.AccountRight.API.Core.Domain.Validation;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Extensions;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.Core.Interfaces;

using System.ComponentModel.DataAnnotations;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Filters
{
    /// <summary>
    /// Exceptions handler
    /// </summary>
    public class ExceptionHandlerFilter : ExceptionFilterAttribute
    {
        /// <summary>
        /// Sink for the handlers that log. Apart from Mappings, it is the filter's only instance
        /// state.
        /// </summary>
        private readonly IServiceLogWriter _logWriter;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExceptionHandlerFilter"/> class.
		/// </summary>
		/// <param name="logWriter">
		/// The log writer.
		/// </param>
		public ExceptionHandlerFilter(IServiceLogWriter logWriter)
        {
            // Both keys map to 400. Lookup uses the exact runtime type, so a derived type such as
            // ArgumentOutOfRangeException is not found here and becomes a 500 through
            // HandleUnexpectedException. The dictionary stays mutable through the public getter,
            // so entries can be added after construction.
            Mappings = new Dictionary<Type, HttpStatusCode>
            {
            	{typeof(ArgumentNullException), HttpStatusCode.BadRequest},
                {typeof(ArgumentException), HttpStatusCode.BadRequest},
            };

            _logWriter = logWriter;
        }

        /// <summary>
        /// Exceptions to HttpStatusCode mappings.
        /// </summary>
        public IDictionary<Type, HttpStatusCode> Mappings { get; private set; }

        /// <summary>
        /// Turns the exception of an action into the response of its handler and marks it as handled.
        /// </summary>
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            var exception = actionExecutedContext.Exception;

            // The first matching test wins, so the order decides the outcome for an exception that
            // passes several tests. For example, a DataContractValidationException is routed
            // before the Base.ValidationException and IValidationException tests are reached. The
            // interface tests, such as IDataChangedConflictException, match any exception type
            // that implements them.
            if (exception is CompanyFileVersionNoLongerSupportedException) HandleCompanyFileNoLongerSupportedException((CompanyFileVersionNoLongerSupportedException)exception, actionExecutedContext);
            else if (exception is ServerTemporarilyUnavailableException) HandleServerTemporarilyUnavailableException(actionExecutedContext);
            else if (exception is InternalServerErrorException) HandleInternalServerErrorException(actionExecutedContext);
            else if (exception is IDataChangedConflictException) HandleDataChangedConflictException(actionExecutedContext);
            else if (exception is SqlException) HandleSqlException(actionExecutedContext);
            else if (exception is AccountRightNotInstalledException) HandleAccountRightNotInstalledException(actionExecutedContext);
            else if (exception is ResourceNotSupportedException) HandleResourceNotSupportedException(actionExecutedContext);
            else if (exception is ResourceNotFoundException) HandleResourceNotFoundException(actionExecutedContext);
            else if (exception is SecurityException) HandleForbiddenException(actionExecutedContext);
            else if (exception is FormatException) HandleFormatException(actionExecutedContext);
            else if (exception is Microsoft.Data.OData.ODataException) HandleODataException(actionExecutedContext);
            else if (exception is AggregateException) HandleAggregateException(actionExecutedContext);
            else if (exception is DataContractValidationException) HandleDataContractValidationException(actionExecutedContext);
            else if (exception is Base.ValidationException) HandleBaseValidationException(actionExecutedContext);
            else if (exception is IValidationException) HandleValidationException(actionExecutedContext);
            else if (Mappings.ContainsKey(exception.GetType())) HandleKnownException(actionExecutedContext, exception);
            else HandleUnexpectedException(actionExecutedContext, exception);

            // This runs after whichever branch was taken, and every branch assigns Response first,
            // so the header goes on the response just built.
            AddExceptionHandledHeader(actionExecutedContext.Response);
        }

        /// <summary>
        /// The exception's ExceptionToMessage extension builds the whole response, and nothing is
        /// logged on this path.
        /// </summary>
        private static void HandleCompanyFileNoLongerSupportedException(CompanyFileVersionNoLongerSupportedException exception, HttpActionExecutedContext actionExecutedContext)
        {
            actionExecutedContext.Response = exception.ExceptionToMessage(actionExecutedContext.Request);
        }

        private void HandleServerTemporarilyUnavailableException(HttpActionExecutedContext actionExecutedContext)
        {
            // Answers 503 with a single ErrorList entry that reuses the
            // HuxleyInvalidInternalOperation code and carries the exception message. Unlike the
            // 500 path, nothing is logged.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.ServiceUnavailable, new ErrorList(new List<Error>
                {
                    new Error
                    {
                        Name = ValidationErrorCodes.HuxleyInvalidInternalOperation.ToString(),
                        Message = actionExecutedContext.Exception.Message,
                        ErrorCode = (int) ValidationErrorCodes.HuxleyInvalidInternalOperation,
                        Severity = Severity.Error
                    }
                }));
        }

        private void HandleInternalServerErrorException(HttpActionExecutedContext actionExecutedContext)
        {
            // The full exception text, with its stack trace, goes only to the log; the client sees
            // just the message in the 500 body below.
            _logWriter.LogError(actionExecutedContext.Request, NLog.LogLevel.Error, string.Format("Internal Server Error Exception: {0}", actionExecutedContext.Exception.ToString()),
                                actionExecutedContext.Exception);

            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.InternalServerError, new ErrorList(new List<Error>
                {
                    new Error
                        {
                            Name = ValidationErrorCodes.HuxleyInvalidInternalOperation.ToString(),
                            Message = actionExecutedContext.Exception.Message,
                            ErrorCode = (int) ValidationErrorCodes.HuxleyInvalidInternalOperation,
                            Severity = Severity.Error
                        }
                }));
        }

		/// <summary>
		/// The handle data changed conflict exception.
		/// </summary>
		/// <param name="actionExecutedContext">
		/// The action executed context.
		/// </param>
        private void HandleDataChangedConflictException(HttpActionExecutedContext actionExecutedContext)
        {
            // Returns 409 with a fixed message. The exception's own message is not passed on, so
            // every conflict reads the same to the client.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.Conflict, new ErrorList(new List<Error>
                {
                    new Error
                        {
                            Name = ValidationErrorCodes.HuxleyDataChangedConflict.ToString(),
							Message = "An Update operation requires the latest RowVersion for each of the existing entities being modified.",
                            ErrorCode = (int) ValidationErrorCodes.HuxleyDataChangedConflict,
                            Severity = Severity.Error
                        }
                }));
        }

        private void HandleSqlException(HttpActionExecutedContext actionExecutedContext)
        {
            var sqlException = (SqlException)actionExecutedContext.Exception;

            var exception = sqlException.ToString();
            // The SQL error collection is serialized to JSON through Maybe, with string.Empty as
            // the fallback value, so it can be added to the log text.
            var errors = sqlException.Errors.Maybe(e => e.ToJson(), string.Empty);

            _logWriter.LogError(actionExecutedContext.Request, NLog.LogLevel.Error, string.Format("SqlException: {0} Errors: {1}", exception, errors),
                                actionExecutedContext.Exception);

            // The 500 carries no body, so SQL details reach only the log.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.InternalServerError);
        }

        private void HandleAccountRightNotInstalledException(HttpActionExecutedContext actionExecutedContext)
        {
            // Returns 501 with the exception message as the body, without logging.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.NotImplemented, actionExecutedContext.Exception.Message);
        }

        private void HandleResourceNotSupportedException(HttpActionExecutedContext actionExecutedContext)
        {
            // Not-supported and not-found both produce a 404 with the message as the body, but
            // only the not-found handler below logs.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.NotFound, actionExecutedContext.Exception.Message);
        }

        private void HandleResourceNotFoundException(HttpActionExecutedContext actionExecutedContext)
        {
            _logWriter.LogError(actionExecutedContext.Request, NLog.LogLevel.Error, "Resource NotFound Exception:",
                actionExecutedContext.Exception);
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.NotFound, actionExecutedContext.Exception.Message);
        }

        private void HandleForbiddenException(HttpActionExecutedContext actionExecutedContext)
        {
            _logWriter.LogError(actionExecutedContext.Request, NLog.LogLevel.Error, "Forbidden Exception:",
                actionExecutedContext.Exception);
            // A SecurityException becomes a 403 with no body, after logging.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.Forbidden);
        }

        private void AddExceptionHandledHeader(HttpResponseMessage response)
        {
            // Marks every response this filter produces, whichever handler built it.
            response.Headers.Add("x-valnevik-webapiexception", "V1.0");
        }

        private void HandleFormatException(HttpActionExecutedContext actionExecutedContext)
        {
            _logWriter.LogError(actionExecutedContext.Request, NLog.LogLevel.Error, "Format Exception:",
                                                actionExecutedContext.Exception);
            // A format error becomes a 400 with no body, after logging.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.BadRequest);
        }

        private void HandleODataException(HttpActionExecutedContext actionExecutedContext)
        {
            _logWriter.LogError(actionExecutedContext.Request, NLog.LogLevel.Error, "OData Exception:", actionExecutedContext.Exception);

            // Rewrites known OData parser messages into friendlier text before placing them in a
            // single-entry ErrorList. ErrorCode 0 and the fixed Name set it apart from the
            // ValidationErrorCodes-based errors.
            var exceptionMessage = processODataExceptionMessage(actionExecutedContext.Exception.Message);

            var errorMessages =
                new ErrorList(new List<Error>() { new Error() { Name = "OData Query Error", AdditionalDetails = "", ErrorCode = 0, Message = exceptionMessage } });
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.BadRequest, errorMessages);
        }

        /// <summary>
        /// Tries two message patterns in turn and returns the rewrite for the first one that
        /// matches; otherwise it returns the raw message with a prefix. Neither regex is anchored,
        /// so a match can start anywhere in the text. Example: "Could not find a property named
        /// '$something' on type 'X'." yields "The property '$something' is not an expected
        /// property."
        /// </summary>
        private string processODataExceptionMessage(string exceptionMessage)
        {
            // example exception format: Could not find a property named '$something' on type 'VALNEVIK.AccountRight.API.ViewModel.AccountViewModel'.
            const string CouldNotFindProperty = "Could not find a property named '(?<val1>.+)' on type '(.+)'.";
            Regex r = new Regex(CouldNotFindProperty);
            Match m = r.Match(exceptionMessage);
            if (m.Success)
            {
                var property = m.Groups["val1"].Value;
                return string.Format("The property '{0}' is not an expected property.", property);
            }

            // example exception format: A binary operator with incompatible types was detected. Found operand types 'Edm.Guid' and 'null' for operator kind 'Equal'.
            const string wrongTypeComparison = "A binary operator with incompatible types was detected. Found operand types '(Edm.)?(?<val1>.+)' and '(Edm.)?(?<val2>.+)' for operator kind '(?<val3>.+)'.";
            // The optional (Edm.)? groups strip the type prefix. For operand types 'Edm.Guid' and
            // 'null' with kind 'Equal', val1 is "Guid" and val2 is "null", giving "Can not compare
            // type 'Guid' to 'null'."; only val1 and val2 go into the text.
            r = new Regex(wrongTypeComparison);
            m = r.Match(exceptionMessage);
            if (m.Success)
            {
                return string.Format("Can not compare type '{0}' to '{1}'.", m.Groups["val1"], m.Groups["val2"]);
            }

            // Any other OData message is passed through word for word after the prefix.
            return string.Format("Please check your OData query: {0}", exceptionMessage);
        }

        private void HandleAggregateException(HttpActionExecutedContext actionExecutedContext)
        {
            var stringBuilder = new StringBuilder();

            var exception = (AggregateException)actionExecutedContext.Exception;
            // Flatten unwraps nested AggregateExceptions, so the full text of each leaf exception
            // gets its own line in the single log entry.
            var exceptions = exception.Flatten().InnerExceptions;
            foreach (var ex in exceptions)
            {
                stringBuilder.AppendLine(ex.ToString());
            }

            _logWriter.LogError(actionExecutedContext.Request, NLog.LogLevel.Error, stringBuilder.ToString(), exception);

            // Returns a 500 with no body, as for unexpected exceptions.
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.InternalServerError);
        }

        private void HandleValidationException(HttpActionExecutedContext actionExecutedContext)
        {
            // Only IValidationException types missed by the two earlier validation branches reach
            // this point. The Error of each result is copied into a 400 body.
            var exception = (IValidationException)actionExecutedContext.Exception;

            var results = exception.ValidationResults;
            var errors = results.Select(x => x.Error).AsEnumerable();
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.BadRequest, new Domain.ErrorList(errors));
        }

        private void HandleBaseValidationException(HttpActionExecutedContext actionExecutedContext)
        {
            // Uses the same projection as HandleValidationException, but for the
            // Base.ValidationException class, which OnException tests first.
            var exception = (Base.ValidationException)actionExecutedContext.Exception;

            var results = exception.ValidationResults;
            var errors = results.Select(x => x.Error).AsEnumerable();
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.BadRequest, new ErrorList(errors));
        }

        private void HandleDataContractValidationException(HttpActionExecutedContext actionExecutedContext)
        {
            var exception = (DataContractValidationException)actionExecutedContext.Exception;

            var results = exception.ValidationResults;
            // Reuses the sequence when it is already a list instead of copying it.
            var fullResults = results as IList<System.ComponentModel.DataAnnotations.ValidationResult> ?? results.ToList();

            var errors = fullResults.Select(validationResult =>
                {
                    // Takes the first member name, or null when the result names none. It becomes
                    // AdditionalDetails on both kinds of Error.
                    var memberName = validationResult.MemberNames.FirstOrDefault();

                    ValidationErrorCodes errorCodes;
                    // An ErrorMessage that names a ValidationErrorCodes member becomes a coded
                    // Error with that code's message and severity. Any other text passes through
                    // as a generic ValidationError, with ErrorCode left at its default.
                    if (!TryParseErrorMessage(validationResult.ErrorMessage, out errorCodes))
                    {
                        return new Error
                            {
                                Message = validationResult.ErrorMessage,
                                Name = "ValidationError",
                                AdditionalDetails = memberName
                            };
                    }

                    return new Error
                        {
                            Message = ValidationCodeExtension.ToMessage(errorCodes, memberName),
                            Name = errorCodes.ToString(),
                            ErrorCode = (int)errorCodes,
                            AdditionalDetails = memberName,
                            Severity = ValidationCodeExtension.GetSeverity(errorCodes)
                        };
                });

            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.BadRequest, new ErrorList(errors));
        }

        private bool TryParseErrorMessage(string message, out ValidationErrorCodes errorCodes)
        {
            // Strips the enum's full type name and the following dot before parsing, so both
            // "<FullName>.SomeCode" and "SomeCode" parse to SomeCode. Enum.TryParse also accepts
            // numeric text, so "5" succeeds even when no member has that value. The message must
            // be non-null, because Replace is called on it.
            return Enum.TryParse(message.Replace(typeof(ValidationErrorCodes).FullName + ".", string.Empty), out errorCodes);
        }

        private void HandleKnownException(HttpActionExecutedContext actionExecutedContext, Exception exception)
        {
            // OnException has already checked ContainsKey for this exact type, so the indexer
            // finds the entry.
            var statusCode = Mappings[exception.GetType()];
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(statusCode, exception.Message);
        }

        private void HandleUnexpectedException(HttpActionExecutedContext actionExecutedContext, Exception exception)
        {
            // The fallback for every unmatched type: the full exception text goes to the log, and
            // the client gets a 500 with no body.
            _logWriter.LogError(actionExecutedContext.Request, NLog.LogLevel.Error, exception.ToString(), exception);
            actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.InternalServerError);
        }
    }
}
