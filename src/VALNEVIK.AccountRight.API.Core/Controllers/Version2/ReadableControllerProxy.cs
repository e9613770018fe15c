/*
 * Reads entities of one type from a company file through a repository and serialises them for the
 * API. GetRange and Get each build a UrlHelper from the request URI and store it in the UrlHelper
 * property. They then open a company file, fetch through the repository and, when asked, rewrite
 * each entity's links before serialising the result. The URI helpers rely on that stored
 * UrlHelper, so they only work after GetRange or Get has set it. GetEntities and UpdateOtherUris
 * are overridable hooks for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.OData;
using System.Web.Http.Results;
using System.Web.Http.Routing;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Domain.Exceptions;
using VALNEVIK.AccountRight.API.Core.Domain.Requests;
using VALNEVIK.AccountRight.API.Core.Extensions;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Diagnostics;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public partial class ReadableControllerProxy<TEntity> : BaseProxy, IReadableControllerProxy
        where TEntity : class, IEntityUid, IUriEntity
    {
        #region constructor
        public ReadableControllerProxy(
            IApiRequestContext requestContext,
            Func<IApiCompanyFile> createCompanyFileInstance,
            IReadableRepository<IApiCompanyFile, TEntity, string> repository) : base(requestContext)
        {
            CreateCompanyFileInstance = createCompanyFileInstance;
            Repository = repository;
            (Repository as IApiRequestContextSupport).Do(x =>
            {
                x.SetApiRequestContext(requestContext);
                RequestLogWriter = x.RequestLogWriter;
            });
        }
        #endregion

        #region properties
        protected IReadableRepository<IApiCompanyFile, TEntity, string> Repository { get; private set; }

        protected Func<IApiCompanyFile> CreateCompanyFileInstance { get; private set; }

        protected IApiRequestLogWriter RequestLogWriter { get; private set; }

        protected UrlHelper UrlHelper { get; set; }

        #endregion

        #region methods
        public string GetRange(Uri requestUri, bool isPaged, bool generateUris, EntityFormat entityFormat)
        {
            // Parameter names are normalised with TrimSpacesFromParameterNames before the
            // UrlHelper is built from the URI; Get does not do this.
            requestUri = requestUri.TrimSpacesFromParameterNames();
            UrlHelper = BuildUrlHelper(requestUri);
            var pageResult = HandleUnexpectedException(() =>
            {
                using (new StopwatchProfiling(RequestLogWriter,
                    string.Format("ReadableControllerProxy::GetRange({0}) in {1}", typeof(TEntity).Name,
                        AppDomain.CurrentDomain.FriendlyName)))
                {
                    // The company file is disposed when this block ends. That happens after the
                    // repository calls and URI updates, but before SerializeEntity runs outside
                    // the profiled scope, so the logged time excludes serialisation.
                    using (var companyFile = CreateCompanyFileInstance())
                    {
                        PageResult<TEntity> result;
                        
                        if (isPaged)
                        {
                            var top = RequestContext.TopUriParameter;
                            var skip = RequestContext.SkipUriParameter;

                            // Paging requires a top value, while skip may be absent and is passed
                            // through as is. A missing top gives a BadRequestException with
                            // MissingValueForKey naming the top parameter.
                            if (!top.HasValue)
                            {
                                throw new BadRequestException((Int32)GenericBadRequestErrorCode.MissingValueForKey) { paramNames = new[] { RequestConstants.UriParameterTop } };
                            }

                            // Paged results go through the GetEntities hook and get a next-page
                            // link computed from the inline count (0 when absent). The link is
                            // rewritten for the connection's data centre, and the same inline
                            // count is reported as the page's count.
                            result = new PageResult<TEntity>(GetEntities(RetryActionOnce(()=> Repository.GetRange(companyFile, top.Value, skip, RequestContext.QueryParameters))), LinkerExtensions.RewriteUri(UrlHelper.Request.GetNextPageLink(RequestContext.InlineCountUriParameter.AsLong() ?? 0), RequestContext, RequestContext.ConnectionContext.Maybe(c => c.DataCentreLocationCode)), RequestContext.InlineCountUriParameter.AsLong());
                        }
                        else
                        {
                            // The unpaged overload takes the scoping flags instead of top and
                            // skip, bypasses GetEntities and produces no next-page link.
                            result = new PageResult<TEntity>(RetryActionOnce(()=> Repository.GetRange(companyFile, RequestContext.QueryParameters, RequestContext.RestrictUnscoped, RequestContext.UserWantsOnlyUnscoped)), null, RequestContext.InlineCountUriParameter.AsLong());
                        }

                       
                        if (generateUris)
                        {
                            // Items are enumerated while the company file is still open.
                            foreach (var entity in result.Items)
                            {
                                UpdateAllEntityUris(entity);
                            }
                        }

                        return result;
                    }
                }
            });
            return SerializeEntity(pageResult, entityFormat);
        }

        /// <summary>
        /// Returns the sequence unchanged; overrides can filter or transform it, but only the paged
        /// branch of GetRange calls it.
        /// </summary>
        public virtual IEnumerable<TEntity> GetEntities(IEnumerable<TEntity> entities)
        {
            return entities;
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to set links beyond Uri and the base
        /// links.
        /// </summary>
        protected virtual void UpdateOtherUris(TEntity entity, HttpRequestMessage request)
        {

        }

        // Retries once on a timeout. Mind operations that write, as a retry
        // may produce duplicate writes.
        private static TResult RetryActionOnce<TResult>(Func<TResult> function)
        {
            try
            {
                // A timeout is detected by message text. The specific exception is matched on its
                // Message or UnexpectedExceptionToString, and any other exception on Message only.
                return function();
            }
            catch (AccountRightApiUnexpectedExceptionException ex)
            {
                if (!_retryMessages.Any(ex.Message.Contains) && !_retryMessages.Any(ex.UnexpectedExceptionToString.Contains))
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                if (!_retryMessages.Any(ex.Message.Contains))
                {
                    throw;
                }
            }

            // Reached only when the first attempt threw a matching exception. This second call is
            // not guarded, so a second timeout propagates. For example, a message containing
            // "Timeout expired." is retried once, while "Deadlock detected" is rethrown at once.
            return function();

        }

        /// <summary>
        /// Matched as case-sensitive substrings with string.Contains, so a lower-case "timeout
        /// expired." is not retried; adding entries widens what is retried.
        /// </summary>
        private static string[] _retryMessages = new string[] { "Timeout expired." };

        public string Get(Uri requestUri, string id, bool generateUris, EntityFormat entityFormat, out DateTime? lastModified)
        {
            UrlHelper = BuildUrlHelper(requestUri);
            var entity = HandleUnexpectedException(() =>
            {
                using (new StopwatchProfiling(RequestLogWriter,
                    string.Format("ReadableControllerProxy::Get({0}, {1}) in {2}", typeof(TEntity).Name, id,
                        AppDomain.CurrentDomain.FriendlyName)))
                {
                    using (var companyFile = CreateCompanyFileInstance())
                    {
                        var retrievedEntity = Repository.Get(companyFile, id);
                        
                        if (retrievedEntity == null)
                        {
                            throw new ResourceNotFoundException(ResourceNotFoundErrorCode.UriResourceNotFoundErrorCode);
                        }

                        // A null id skips the check. Otherwise the id is parsed as a Guid, which
                        // throws FormatException for non-GUID text, and a repository result with a
                        // different UID is rejected.
                        if (id != null && retrievedEntity.UID != new Guid(id))
                        {
                            throw new ExpectedEntityNotRetrievedException();
                        }

                        
                        if (generateUris)
                        {
                            UpdateAllEntityUris(retrievedEntity);
                        }

                        return retrievedEntity;
                    }
                }
            });
            lastModified = entity.LastModified;
            return SerializeEntity(entity, entityFormat);
        }

        protected Uri RewriteUrlLink(Type entityType, string identifier, Func<string> getControllerName)
        {
            var detail = EntityUriHelper.GetResourceRouteDetails(entityType);
            // getControllerName() is evaluated as an argument before Maybe runs, so the delegate
            // is invoked even when the route details already supply a controller name.
            return RewriteUrlLink(detail.RouteName, detail.Prefix, identifier, detail.ControllerName.Maybe(x=>x, getControllerName()));
        }

        protected Uri RewriteUrlLink(string routeName,string lPrefix, string identifier, string controllerName)
        {
            return new Uri(UrlHelper.RewriteUrlLink(RequestContext, routeName, new { prefix = lPrefix, controller = controllerName, id = identifier }, RequestContext.ConnectionContext.Maybe(c=>c.DataCentreLocationCode,null)));
        }

        protected T HandleUnexpectedException<T>(Func<T> makeCall)
        {
            return makeCall.HandleUnexpectedException();
        }

        protected void UpdateAllEntityUris(TEntity entity)
        {
            // Order: the entity's own Uri first, then the base links, then the UpdateOtherUris
            // hook, which receives the request the UrlHelper was built from.
            entity.Uri = GetEntityUri(entity);
            EntityUriHelper.UpdateBaseLinkUri(entity, RequestContext, UrlHelper, RequestContext.ConnectionContext.Maybe(c => c.DataCentreLocationCode));
            UpdateOtherUris(entity, UrlHelper.Request);
        }

        protected Uri GetEntityUri(TEntity entity)
        {
            // Route details come from the entity's runtime type, not TEntity. When they name no
            // controller, the current request's controller route value is used. The id segment is
            // the UID in Guid.ToString's default hyphenated form.
            var detail = EntityUriHelper.GetResourceRouteDetails(entity.GetType());
            var controllerName = detail.ControllerName ?? (string)UrlHelper.Request.GetRouteData().Values["controller"];
            return new Uri(UrlHelper.RewriteUrlLink(RequestContext, detail.RouteName, new { prefix = detail.Prefix, controller = controllerName, id = entity.UID.ToString() }, RequestContext.ConnectionContext.Maybe(c => c.DataCentreLocationCode, null)));
        }
        #endregion
    }
}
