/*
 * Serves version 1 read requests for one entity type, returning either a single entity by id or a
 * filtered, paged range. Each call builds a UrlHelper from the request URI and keeps a company
 * file open for the duration of the call. It fetches through the repository, gives each entity a
 * Uri pointing at its own resource, and serializes the result in the requested format. The
 * UrlHelper property is state shared between that first step and GetInstanceUri, so it must be set
 * before any Uri is built.
 */
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Web.Http.Routing;

    using Domain;

    using VALNEVIK.AccountRight.API.Core.Configuration;
    using VALNEVIK.AccountRight.API.Core.Controllers.Version2;
    using VALNEVIK.AccountRight.API.Core.Domain.Exceptions;
    using VALNEVIK.AccountRight.API.Core.Interfaces;
    using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
    using VALNEVIK.AccountRight.API.Core.Utilities;
    using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
    using VALNEVIK.AccountRight.API.Core.Extensions;

    public class ReadableControllerProxy<TEntity> : BaseProxy, IReadableControllerProxy
        where TEntity : class, IEntity<string>, IUriEntity
    {
        public ReadableControllerProxy(
            IApiRequestContext requestContext,
            Func<IApiCompanyFile> createCompanyFileInstance,
            IReadableRepository<IApiCompanyFile, TEntity, string> repository)
            : base(requestContext)
        {
            CreateCompanyFileInstance = createCompanyFileInstance;
            // The repository is stored and then given the request context if it implements
            // IApiRequestContextSupport; for any other repository the as-cast yields null.
            Repository = repository;

            (Repository as IApiRequestContextSupport).Do(x => x.SetApiRequestContext(requestContext));
        }

        protected IReadableRepository<IApiCompanyFile, TEntity, string> Repository { get; private set; }

        protected Func<IApiCompanyFile> CreateCompanyFileInstance { get; private set; }

        protected UrlHelper UrlHelper { get; set; }

        /// <summary>
        /// Builds the link from the ActionApiRoute route using the current request's controller
        /// route value and the given id. It then rewrites the link with the connection's data
        /// centre location code.
        /// </summary>
        protected Uri GetInstanceUri(string instanceId)
        {
            var routeData = UrlHelper.Request.GetRouteData();

            var dataCentreLocationCode = RequestContext.ConnectionContext.Maybe(c => c.DataCentreLocationCode);

            var url = UrlHelper.RewriteUrlLink(RequestContext, "ActionApiRoute", new { controller = routeData.Values["controller"], id = instanceId }, dataCentreLocationCode);

            return new Uri(url);
        }

        protected virtual void UpdateEntityUri(TEntity entity)
        {
            entity.Uri = GetInstanceUri(entity.Id);
        }

        public string GetRange(Uri requestUri, EntityFormat entityFormat)
        {
            // Parameter names are trimmed before the URI is used anywhere, so the OData options,
            // the in-memory filter and the next-page link all read the same query.
            requestUri = requestUri.TrimSpacesFromParameterNames();

            UrlHelper = BuildUrlHelper(requestUri);
            
            var edmModel = ODataFilterExtensions.BuildEdmModel<TEntity>();

            var options = new System.Web.Http.OData.Query.ODataQueryOptions<TEntity>(
                new System.Web.Http.OData.ODataQueryContext(
                    edmModel,
                    typeof(TEntity)),
                new System.Net.Http.HttpRequestMessage(
                    System.Net.Http.HttpMethod.Get,
                    requestUri));

            using (var companyFile = CreateCompanyFileInstance())
            {
                // The repository receives the OData options, but its results are materialised and
                // then queried again in memory by ApplyODataFilter. That call also outputs the
                // total used for the next-page link and the count.
                var entities = Repository.GetRange(companyFile, options).ToList().AsQueryable();

                long totalEntities;

                var value = entities.ApplyODataFilter(requestUri, out totalEntities).ToArray();
                foreach (var instance in value)
                {
                    UpdateEntityUri(instance);
                }

                var nextPageUri = LinkerExtensions.RewriteUri(UrlHelper.Request.GetNextPageLink(totalEntities), RequestContext, RequestContext.ConnectionContext.Maybe(c => c.DataCentreLocationCode));

                // A total of zero leaves the count null, so the page reports no count instead of
                // 0.
                var pageResult = new System.Web.Http.OData.PageResult<TEntity>(
                    value,
                    nextPageUri,
                    ((totalEntities > 0) ? (long?)totalEntities : null));

                return SerializeEntity(pageResult, entityFormat);
            }
        }

        public string Get(Uri requestUri, string id, EntityFormat entityFormat)
        {
            UrlHelper = BuildUrlHelper(requestUri);

            using (var companyFile = CreateCompanyFileInstance())
            {
                var entity = Repository.Get(companyFile, id);

                // A missing id surfaces as ResourceNotFoundException instead of serializing null.
                if (entity == null)
                {
                    throw new ResourceNotFoundException(ResourceNotFoundErrorCode.ResourceNotFound);
                }

                UpdateEntityUri(entity);

                return SerializeEntity(entity, entityFormat);
            }
        }
    }
}
