/*
 * Runs operation-style requests for one request/response type pair against a company file. Each
 * public method builds a UrlHelper from the request URI, opens a company file from the factory,
 * calls the repository inside a profiling scope and the unexpected-exception wrapper, optionally
 * rewrites response links, then serializes the result as XML, HTML or JSON. Process and Put first
 * deserialize the body, reject a null entity and validate it for the HTTP verb, all before a
 * company file is opened. Get, GetRange and Put cast the repository to the extended repository
 * interface, so they only work with a repository that implements it. UrlHelper is instance state:
 * it is set at the start of each call and read later when links are rewritten.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Domain.Exceptions;
using VALNEVIK.AccountRight.API.Core.Domain.Validation;
using VALNEVIK.AccountRight.API.Core.Extensions;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Diagnostics;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SDammann.WebApi.Versioning;
using System;
using System.Web.Http;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;
using FaultException = System.ServiceModel.FaultException;
using System.Xml.Serialization;
using System.Web.Http.OData;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    /// <summary>
    /// Both type arguments must be reference types, so the null checks on deserialized and returned
    /// entities below have meaning.
    /// </summary>
    public class OperationControllerProxy<TRequest, TResponse> : DisposableMarshalByRefObject, IOperationControllerProxy 
        where TRequest : class
        where TResponse : class
    {
        public OperationControllerProxy(IApiRequestContext requestContext, Func<IApiCompanyFile> createCompanyFileInstance, IOperationRepository<IApiCompanyFile, TRequest, TResponse> repository)
        {
            this.RequestContext = requestContext;
            this.CreateCompanyFileInstance = createCompanyFileInstance;
            this.Repository = repository;

            (Repository as IApiRequestContextSupport).Do(x =>
            {
                // The as-cast gives null when the repository does not support a request context;
                // when it does, the repository gets this context and its log writer becomes the
                // one the profiling scopes below write to.
                x.SetApiRequestContext(requestContext);
                RequestLogWriter = x.RequestLogWriter;
            });
        }

        /// <summary>
        /// Builds a standalone GET request for the URI and a fresh HttpConfiguration routed from
        /// the request context, then attaches the route data and configuration so UrlHelper can
        /// build links outside a live request pipeline.
        /// </summary>
        protected UrlHelper BuildUrlHelper(Uri requestUri)
        {
            // Looks stupid but it's how Facade wants it, SDammann wants it dynamically calculated at action execution
            var httpRequest = new HttpRequestMessage { RequestUri = requestUri, Method = HttpMethod.Get };

            var configuration = new HttpConfiguration();
            configuration.ConfigureRoutes(RequestContext);

            // GetRouteData yields null when no route matches the URI; that null is stored on the
            // request unchanged.
            var httpRouteData = configuration.Routes.GetRouteData(httpRequest);

            httpRequest.Properties[HttpPropertyKeys.HttpRouteDataKey] = httpRouteData;
            httpRequest.Properties.Add(HttpPropertyKeys.HttpConfigurationKey, configuration);

            return new UrlHelper(httpRequest);
        }

        #region Serialization

        /// <summary>
        /// Only XML is parsed as XML; every other format, HTML included, is parsed as JSON.
        /// </summary>
        private static T DeserializeEntity<T>(string data, EntityFormat format)
        {
            try
            {
                T e;
                switch (format)
                {
                    case EntityFormat.XML:
                        e = data.FromXml<T>();
                        break;
                    default:
                        e = data.FromJson<T>();
                        break;
                }

                return e;
            }
            catch (Exception ex)
            {
                // Any parse failure is rethrown as a ValidationException carrying
                // UnrecognisedError and the parser's message, so a malformed body surfaces as a
                // validation error rather than an unexpected one.
                throw new ValidationException(new[] { new ValidationResult(ValidationErrorCodes.UnrecognisedError, ex.Message) });
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Validates against the API version taken from the domain token and against the operation
        /// name, for example "POST" from Process or "PUT" from Put; any result at all throws,
        /// carrying every result.
        /// </summary>
        protected void ValidateEntity(TRequest instance, string operation)
        {
            IList<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = instance.Validate(new Version(RequestContext.HuxleyDomainToken.GetVersionStringByToken()), operation);
            if (validationResults.Any())
            {
                throw new DataContractValidationException(validationResults);
            }
        }
        #endregion

        protected IApiRequestContext RequestContext { get; private set; }
        protected Func<IApiCompanyFile> CreateCompanyFileInstance { get; private set; }
        protected IOperationRepository<IApiCompanyFile, TRequest, TResponse> Repository { get; private set; }
        protected IApiRequestLogWriter RequestLogWriter { get; private set; }
        /// <summary>
        /// Settable, unlike the other properties, because each public call replaces it before the
        /// repository runs.
        /// </summary>
        protected UrlHelper UrlHelper { get; set; }

        // Interface Method
        public string Process(Uri requestUri, string request, bool generateUris, EntityFormat entityFormat)
        {
            // Deserialization and validation run before the exception wrapper and before a company
            // file is opened, so their exceptions leave this method directly.
            TRequest entity = DeserializeEntity<TRequest>(request, entityFormat);

            ValidateNonNullEntity(entity);

            ValidateEntity(entity, HttpMethod.Post.Method);

            UrlHelper = BuildUrlHelper(requestUri);

            return HandleUnexpectedException(delegate
            {
                using (new StopwatchProfiling(RequestLogWriter, $"OperationControllerProxy::Process({typeof(TRequest).Name})"))
                // don't modify string! used for profiling
                {
                    using (IApiCompanyFile companyFile = CreateCompanyFileInstance())
                    {
                        var returnEntity = Repository.Execute(companyFile, entity);
                        if (generateUris)
                        {
                            UpdateResponseUris(returnEntity);
                        }
                        // Serialization happens while the company file is still open; Get,
                        // GetRange and Put serialize only after the wrapper returns and the
                        // company file is disposed.
                        return SerializeEntity(returnEntity, entityFormat);
                    }
                }
            });
        }

        private static void ValidateNonNullEntity(TRequest entity)
        {
            //this code has been introduced to return a strict validation result, 
            // in case of a null entity into the body.
            if (entity == null)
            {
                // The error carries both the numeric NoChangeDetected code and its enum name as
                // text.
                var error = Error.CreateError(
                   (int)ValidationErrorCodes.NoChangeDetected, ValidationErrorCodes.NoChangeDetected.ToString(),
                                              "A body is required during a PUT or POST operation");

                throw new VALNEVIK.AccountRight.API.Core.Base.ValidationException(new[]
                                                                            {
                                                                                new ValidationResult(error)
                                                                            });
            }
        }

        /// <summary>
        /// The repository receives the full original URI string rather than parsed parameters.
        /// </summary>
        public string GetRange(Uri requestUri, bool isPaged, bool generateUris, EntityFormat entityFormat)
        {
            UrlHelper = BuildUrlHelper(requestUri);
            return SerializeEntity(HandleUnexpectedException(delegate
            {
                using (new StopwatchProfiling(RequestLogWriter, $"OperationControllerProxy::GetRange({typeof(TResponse).Name}) in {AppDomain.CurrentDomain.FriendlyName}"))
                // don't modify string! used for profiling
                {
                    using (IApiCompanyFile companyFile = CreateCompanyFileInstance())
                    {
                        PageResult<TResponse> entity = ((IOperationRepositoryEx<IApiCompanyFile, TRequest, TResponse>)Repository).GetRange(companyFile, requestUri.OriginalString);

                        // A null page becomes a not-found error with InvalidParameter; a page with
                        // no items is returned and serialized normally.
                        if (entity == null)
                        {
                            throw new ResourceNotFoundException(ResourceNotFoundErrorCode.InvalidParameter);
                        }

                        if (generateUris)
                        {
                            // Links are rewritten per item; the page object itself is not passed
                            // to UpdateResponseUris.
                            foreach (var item in entity.Items) UpdateResponseUris(item);
                        }

                        return entity;
                    }
                }
            }),
            entityFormat);
        }

        public string Get(Uri requestUri, string id, bool generateUris, EntityFormat entityFormat)
        {
            UrlHelper = BuildUrlHelper(requestUri);
            return SerializeEntity(HandleUnexpectedException(delegate
            {
                using (new StopwatchProfiling(RequestLogWriter, $"OperationControllerProxy::Get({typeof(TResponse).Name}, {id}) in {AppDomain.CurrentDomain.FriendlyName}"))
                // don't modify string! used for profiling
                {
                    using (IApiCompanyFile companyFile = CreateCompanyFileInstance())
                    {
                        TResponse entity = ((IOperationRepositoryEx<IApiCompanyFile, TRequest, TResponse>)Repository).Get(companyFile, id, requestUri.OriginalString);
                        if (entity == null)
                        {
                            // A missing entity becomes a not-found error with the Value code
                            // rather than a null body.
                            throw new ResourceNotFoundException(ResourceNotFoundErrorCode.Value);
                        }
                        if (generateUris)
                        {
                            UpdateResponseUris(entity);
                        }
                        return entity;
                    }
                }
            }),
            entityFormat);
        }

        public string Put(Uri requestUri, string request, bool generateUris, EntityFormat entityFormat, OperationContext operationContext, out Uri location)
        {
            TRequest entity = DeserializeEntity<TRequest>(request, entityFormat);

            ValidateNonNullEntity(entity);

            ValidateEntity(entity, HttpMethod.Put.Method);

            UrlHelper = BuildUrlHelper(requestUri);

            TResponse response = HandleUnexpectedException(delegate
            {
                using (new StopwatchProfiling(RequestLogWriter, $"OperationControllerProxy::Put({typeof(TRequest).Name}) in {AppDomain.CurrentDomain.FriendlyName}"))
                // don't modify string! used for profiling
                {
                    using (IApiCompanyFile companyFile = CreateCompanyFileInstance())
                    {
                        TResponse returnEntity = ((IOperationRepositoryEx<IApiCompanyFile, TRequest, TResponse>)Repository).Update(companyFile, entity, operationContext);
                        if (generateUris)
                        {
                            UpdateResponseUris(returnEntity);
                        }
                        return returnEntity;
                    }
                }
            });
            // location is null when the response is null or does not implement IUriEntity; when
            // generateUris is true it holds the Uri after link rewriting.
            location = (response as IUriEntity)?.Uri;
            return SerializeEntity(response, entityFormat);
        }

        protected T HandleUnexpectedException<T>(Func<T> makeCall)
        {
            // Delegates to the Func extension, so every proxy call shares the same handling of
            // unexpected exceptions.
            return makeCall.HandleUnexpectedException();
        }

        /// <summary>
        /// HTML is only an output format; deserialization has no HTML branch. Any format other than
        /// HTML or XML yields JSON.
        /// </summary>
        protected static string SerializeEntity<T>(T entity, EntityFormat entityFormat)
        {
            switch (entityFormat)
            {
                case EntityFormat.HTML:
                    return entity.ToHtml();

                case EntityFormat.XML:
                    return entity.ToXml();

                default:
                    return entity.ToJson();
            }
        }

        protected void UpdateBaseLinkUri(object entity)
        {
            // The data-centre location code comes from the connection context through Maybe and is
            // passed with the request context and the current UrlHelper.
            EntityUriHelper.UpdateBaseLinkUri(entity, RequestContext, UrlHelper, RequestContext.ConnectionContext.Maybe(c => c.DataCentreLocationCode));
        }

        #region UpdateUris

        /// <summary>
        /// The base link is rewritten first, so overrides of UpdateOtherResponseUris run with it
        /// already updated.
        /// </summary>
        protected void UpdateResponseUris(TResponse response)
        {
            UpdateBaseLinkUri(response);
            UpdateOtherResponseUris(response);
        }

        /// <summary>
        /// Does nothing here; subclasses override it to rewrite links beyond the base one, using
        /// the UrlHelper set by the current call.
        /// </summary>
        protected virtual void UpdateOtherResponseUris(TResponse response)
        {
        }

        #endregion
    }
}
