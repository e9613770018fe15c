/*
 * Shared base for authenticating a request against a company file. Derived providers pull
 * credentials from the request and call AuthenticateAndSetContext. That method first tries a
 * cached connection context, looked up by a key made from hashed identifying values, and otherwise
 * asks the repository to create and validate a new one. In both cases SetContextAndAuthenticate
 * resolves a domain token from the product version, stores it and the context on the per-request
 * context, authenticates through the domain manager's service, and sets the resulting principal on
 * the request and the current thread. New logins that succeed are cached for two minutes. Cache
 * failures are logged and swallowed, and errors whose text contains a known transient phrase
 * become ServerTemporarilyUnavailableException.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Domain.Exceptions;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Cache;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.CompanyFileManager;
using NLog;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    public abstract class AuthenticationProviderBase
    {
        /// <summary>
        /// Phrases that mark a transient database outage;
        /// CheckThrowServerTemporarilyUnavailableException tests messages against them.
        /// </summary>
        readonly string[] _sqlIgnoreMessages = new[]
        {
            "Please retry the connection later.",
            "A transport-level error has occurred",
            "semaphore timeout period has expired."
        };

        protected readonly IHuxleyDomainManager DomainManager;
        protected readonly ICompanyFileRepository CompanyFilesRepository;
        protected readonly IApiRequestLogWriter LogWriter;
        protected readonly ICache<CompanyFileConnectionContext> CompanyFileConnectionContextCache;

        protected AuthenticationProviderBase(ICache<CompanyFileConnectionContext> cache,
            ICompanyFileRepository cfRepository, IApiRequestLogWriter logWriter,
            IHuxleyDomainManager domainManager)
        {
            CompanyFileConnectionContextCache = cache;
            CompanyFilesRepository = cfRepository;
            LogWriter = logWriter;
            DomainManager = domainManager;
        }

        /// <summary>
        /// Returns the raw encoded credentials from the HTTP Authorization header.
        /// </summary>
        protected virtual string GetRawAuthorizationToken(HttpRequestMessage request)
        {
            var authenticationHeaderValue = request.Headers.Authorization;
            // An empty string, never null, stands for no header or no parameter, so callers can
            // test the result with string.IsNullOrEmpty.
            if (authenticationHeaderValue == null)
            {
                return string.Empty;
            }

            if (authenticationHeaderValue.Parameter == null)
            {
                return string.Empty;
            }

            // Only the credential part is returned; the scheme, such as Basic, is not checked
            // here.
            return authenticationHeaderValue.Parameter.Trim();
        }

        /// <summary>
        /// Performs authentication and retrieves the corresponding context of the given credentials.
        /// Note: this will also establish the connections for the given credentials, so the context should be disposed of when finished.
        /// </summary>
        protected bool AuthenticateAndSetContext(HttpRequestMessage request, Guid companyFileId, string username, string password, Guid? myDotUserId = null)
        {
            // The password is run through SHA-256 so the plain secret never appears in the key. A
            // null user id or username is replaced by Guid.Empty or an empty string before
            // hashing, giving a key shaped like "hash:hash:hash:base64".
            var cacheKeyFormat = "{0}:{1}:{2}:{3}";
            var cacheKey = String.Format(cacheKeyFormat,
                (myDotUserId ?? Guid.Empty).GetHashCode(),
                companyFileId.GetHashCode(),
                (username ?? String.Empty).GetHashCode(),
                HashSecret(password ?? String.Empty));

            var apiRequestContext = request.GetApiRequestContext();
            // A cached context that authenticates returns at once. A miss or a failed attempt
            // falls through to removing the key, so a rejected cached entry is not tried again.
            if (TryAuthenticateUsingCachedData(apiRequestContext, cacheKey, request)) return true;
            SafeRemoveCacheItem(cacheKey);

            // Goes through the virtual hook, so derived classes can change how a new context is
            // built.
            var connectionContext = PrepareCompanyFileConnectionContext(request, companyFileId, username, password, myDotUserId);
            if (connectionContext == null)
            {
                LogWriter.LogInformation(FormatLogMessage("CompanyFileConnectionContext could not be created.", myDotUserId, companyFileId, username));
                return false;
            }
            // This can throw instead of returning false, for example when the product version is
            // empty or no domain token matches it.
            var success = SetContextAndAuthenticate(connectionContext, apiRequestContext, request);
            if (success)
            {
                // MaintainCompanyFile and caching run only after a new login succeeds; cache hits
                // skip both.
                CompanyFilesRepository.MaintainCompanyFile(connectionContext);
                SetItemToCache(companyFileId, username, myDotUserId, cacheKey, connectionContext);
            }

            return success;
        }

        protected bool AuthenticateAndSetContext(HttpRequestMessage request, Guid companyFileId, string myDotUsername, Guid? myDotUserId = null)
        {
            // This key holds no username or password, so a cached context is found by user id and
            // company file alone.
            var cacheKeyFormat = "{0}:{1}";
            var cacheKey = string.Format(cacheKeyFormat,
                (myDotUserId ?? Guid.Empty).GetHashCode(),
                companyFileId.GetHashCode());

            var apiRequestContext = request.GetApiRequestContext();
            if (TryAuthenticateUsingCachedData(apiRequestContext, cacheKey, request)) return true;
            SafeRemoveCacheItem(cacheKey);

            // No company file credentials go to the repository; myDotUsername is attached to the
            // context only after it is created.
            var connectionContext = CompanyFilesRepository.CreateAndValidate(companyFileId, null, null, myDotUserId);
            if (connectionContext == null)
            {
                LogWriter.LogInformation(FormatLogMessage("CompanyFileConnectionContext could not be created.", myDotUserId, companyFileId, myDotUsername));
                return false;
            }
            connectionContext.MyDotUserName = myDotUsername;

            var success = SetContextAndAuthenticate(connectionContext, apiRequestContext, request);
            if (success)
            {
                CompanyFilesRepository.MaintainCompanyFile(connectionContext);
                SetItemToCache(companyFileId, myDotUsername, myDotUserId, cacheKey, connectionContext);
            }

            return success;
        }

        protected virtual CompanyFileConnectionContext PrepareCompanyFileConnectionContext(HttpRequestMessage request, Guid companyFileId, string username, string password, Guid? myDotUserId)
        {
            return CompanyFilesRepository.CreateAndValidate(companyFileId, username, password, myDotUserId);
        }

        /// <summary>
        /// The Base64 form of a 32-byte SHA-256 digest is always 44 characters, so the key length
        /// stays bounded whatever the password length.
        /// </summary>
        private static string HashSecret(string value)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(value)));
            }
        }

        private void SetItemToCache(Guid companyFileId, string username, Guid? myDotUserId, string key, CompanyFileConnectionContext connectionContext)
        {
            try
            {
                // TimeSpan(0, 0, 2, 0) is days, hours, minutes and seconds, so entries live for
                // two minutes.
                ReportProgress(() => CompanyFileConnectionContextCache.Set(key, connectionContext, new TimeSpan(0, 0, 2, 0)));
                LogWriter.LogInformation(FormatLogMessage("CompanyFileConnectionContext has been cached.", myDotUserId, companyFileId, username));
            }
            catch (Exception ex)
            {
                // The error is swallowed, so a cache outage does not turn a login that already
                // succeeded into a failure.
                LogWriter.LogError(LogLevel.Error, $"Failure on setting CompanyFileConnectionContext '{connectionContext}' to cache[{key}]", ex);
            }
        }

        private void SafeRemoveCacheItem(string key)
        {
            try
            {
                CompanyFileConnectionContextCache.Remove(key);
            }
            catch (Exception ex)
            {
                LogWriter.LogError(LogLevel.Error, $"Failure on removing CompanyFileConnectionContext from cache[{key}]", ex);
            }

        }

        private bool TryAuthenticateUsingCachedData(IApiRequestContext apiRequestContext, string cacheKey, HttpRequestMessage request)
        {
            var item = GetItemFromCache(cacheKey);
            // null covers both a real miss and a cache read that threw inside GetItemFromCache.
            if (item == null) return false;

            LogWriter.LogDebug(FormatLogMessage("CompanyFileConnectionContext has been retrieved from cache.", item.MyDotUserId, item.GetPublishedCompanyFileId(), item.Username));

            try
            {
                return SetContextAndAuthenticate(item, apiRequestContext, request);
            }
            catch (SqlException ex)
            {
                // SQL errors are logged and, if transient, converted. Otherwise the original is
                // rethrown, so there is no fallback to a new login.
                HandleSqlException(ex);
                throw;
            }
            catch (Exception ex)
            {
                //something went wrong with the function
                var genericErrorMessage = FormatLogMessage("Exception occured on using a cached CompanyFileConnectionContext to create an instance of a company file.", item.MyDotUserId, item.GetPublishedCompanyFileId(), item.Username, ex);
                // Any other exception, including the ResourceNotFoundException or
                // ServerTemporarilyUnavailableException that SetContextAndAuthenticate can throw,
                // ends as false here. The caller then removes the entry and builds a new context.
                LogWriter.LogInformation(genericErrorMessage);
            }

            return false;
        }

        /// <summary>
        /// The overloads differ only in their log label: this one times cache Set calls, and the
        /// Func one times Get calls. Because the log line is in finally, the timing is written even
        /// when the call throws.
        /// </summary>
        private void ReportProgress(Action a)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                a();
            }
            finally
            {
                stopwatch.Stop();
                LogWriter.LogInformation($"*** CompanyFileCache (SET) took {stopwatch.Elapsed.TotalMilliseconds} milliseconds");
            }
        }

        private T ReportProgress<T>(Func<T> a)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                return a();
            }
            finally
            {
                stopwatch.Stop();
                LogWriter.LogInformation($"*** CompanyFileCache (GET) took {stopwatch.Elapsed.TotalMilliseconds} milliseconds");
            }
        }

        private CompanyFileConnectionContext GetItemFromCache(string cacheKey)
        {
            CompanyFileConnectionContext item = null;
            try
            {
                item = ReportProgress(() => CompanyFileConnectionContextCache.Get(cacheKey));
            }
            catch (Exception ex)
            {
                LogWriter.LogError(LogLevel.Error, "Failure on getting CompanyFileConnectionContext from cache", ex);
            }
            return item;
        }

        private bool SetContextAndAuthenticate(CompanyFileConnectionContext connectionContext, IApiRequestContext apiRequestContext, HttpRequestMessage request)
        {
            // A missing context or product version throws rather than returning false, so callers
            // see it as an error, not as a failed login.
            if (connectionContext == null || string.IsNullOrEmpty(connectionContext.ProductVersion))
            {
                throw new Exception("Neither the Credential Context nor the Product Version are allowed to be null or empty");
            }

            // The token is chosen by the context's product version. If none matches, the result is
            // a ResourceNotFoundException with DomainTokenKeyNotFound.
            var token = HuxleyDomainTokenExtensions.GetTokenByProductVersion(connectionContext.ProductVersion);
            if (token == null)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.DomainTokenKeyNotFound);
            }
            // Both values must be on the request context before GetCompanyFileAuthentication
            // receives it.
            apiRequestContext.HuxleyDomainToken = token.Value;
            apiRequestContext.ConnectionContext = connectionContext;

            try
            {
                using (var service = DomainManager.GetCompanyFileAuthentication(apiRequestContext))
                {
                    Guid? loginSessionId;
                    // The principal is set on the request and thread even when it is null; only a
                    // non-null principal counts as success.
                    connectionContext.ClaimsPrincipal = service.Authenticate(connectionContext, out loginSessionId);
                    SetPrincipal(connectionContext.ClaimsPrincipal, request);
                    apiRequestContext.ConnectionContext.HuxleyLoginSessionId = loginSessionId;
                    return (connectionContext.ClaimsPrincipal != null);
                }
            }
            catch (SqlException ex)
            {
                HandleSqlException(ex);
                throw;
            }
            catch (AccountRightApiUnexpectedExceptionException ex)
            {
                // The inner exception type arrives only as text, so it is matched by exact,
                // case-sensitive full type name.
                var isFeatureMismatchException = string.Equals(ex.UnexpectedExceptionType, "VALNEVIK.Huxley.VersionIndependent.Utilities.ErrorManagement.FeatureMismatchException");
                if (isFeatureMismatchException)
                {
                    LogWriter.LogError(LogLevel.Error, ex.UnexpectedExceptionToString, ex);
                    throw new ResourceNotFoundException(ResourceNotFoundErrorCode.CompanyFileDataMismatchError);
                }

                var errorMessage = ex.ToString();
                LogWriter.LogError(LogLevel.Error, errorMessage, ex);
                // The full ToString text is searched for the transient phrases, so a match
                // anywhere in it, including nested details, becomes
                // ServerTemporarilyUnavailableException; otherwise the original is rethrown.
                CheckThrowServerTemporarilyUnavailableException(ex, ex.ToString());
                throw;
            }
        }

        private void HandleSqlException(SqlException sqlEx)
        {
            LogWriter.LogError(LogLevel.Error, sqlEx.Message, sqlEx);
            CheckThrowServerTemporarilyUnavailableException(sqlEx, sqlEx.Message);
        }

        private void CheckThrowServerTemporarilyUnavailableException(Exception ex, string message)
        {
            // Ordinal, case-sensitive substring test; the first phrase found is enough.
            if (_sqlIgnoreMessages.Any(sqlIgnoreMessage => message.Contains(sqlIgnoreMessage)))
            {
                throw new ServerTemporarilyUnavailableException(ex);
            }
        }

        private void SetPrincipal(IPrincipal principal, HttpRequestMessage request)
        {
            request.SetUserPrincipal(principal);
            // Setting both keeps code that reads the request principal and code that reads
            // Thread.CurrentPrincipal on the same identity.
            Thread.CurrentPrincipal = principal;
        }

        private string FormatLogMessage(string description, Guid? myDotUserId = null, Guid? companyFileId = null, string username = null, Exception exception = null)
        {
            // A null Guid? is interpolated as empty text, giving for example "Failed.
            // MyDotUserId=, CompanyFileId=…, Username=bob."
            var exceptionInformation = exception != null ? ", Exception: " + exception : string.Empty;
            return $"{description}. MyDotUserId={myDotUserId}, CompanyFileId={companyFileId}, Username={username}{exceptionInformation}.";
        }

        protected string GetRawCfToken(HttpRequestMessage request)
        {
            // The header name is matched case-insensitively. If the header is absent,
            // FirstOrDefault yields a default pair with a null Key, so an empty string is
            // returned; if it has several values, only the first is used.
            var token = request.Headers.FirstOrDefault(x => string.Equals(x.Key, "x-myobapi-cftoken", StringComparison.InvariantCultureIgnoreCase));
            if (token.Key == null) return string.Empty;

            return token.Value.FirstOrDefault();
        }

        protected static ValidationResult CreateValidationResult(ValidationErrorCodes errorCode)
        {
            // The message comes from the MessageAttribute on the enum member with that name, or ""
            // if the attribute is absent. A value with no named member makes ToString return a
            // number, and First then throws.
            var message = typeof(ValidationErrorCodes).GetMember(errorCode.ToString()).First().GetCustomAttribute<MessageAttribute>();
            var error = new Error()
            {
                ErrorCode = (int)errorCode,
                Name = errorCode.ToString(),
                Message = message == null ? "" : message.Value,
                AdditionalDetails = "Header",
                Severity = Severity.Normal
            };
            return new ValidationResult(error);
        }
    }
}
