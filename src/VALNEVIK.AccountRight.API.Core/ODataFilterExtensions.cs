using Microsoft.Data.Edm;
using Microsoft.Data.OData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Web;
using System.Web.Http.OData;
using System.Web.Http.OData.Builder;
using System.Web.Http.OData.Query;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core
{
    public static class ODataFilterExtensions
    {
        /// <summary>
        /// One EDM model is built per entity type and reused. If calls race on a new type, GetOrAdd
        /// may run the builder more than once, but only one model is stored and returned
        /// afterwards.
        /// </summary>
        static readonly Func<Type, IEdmModel> EdmModels = Memoize<Type, IEdmModel>(t =>
        {
            var builder = new ODataConventionModelBuilder();

            // Work around the fact that ODataConventionModelBuilder doesn't actually expose an API
            // to call the non-generic "EntitySet" method
            var method = builder.GetType().GetMethod("EntitySet", new[] { typeof (string) });
            var generic = method.MakeGenericMethod(new[] { t });
            // The entity set is named after the type's short Name, while the cache key is the Type
            // itself, so types sharing a Name still get separate models.
            generic.Invoke(builder, new object[] { t.Name });

            return builder.GetEdmModel();
        });

        public static IEdmModel BuildEdmModel<TEntity>() where TEntity : class
        {
            return EdmModels(typeof(TEntity));
        }

        static Func<TIn, TOut> Memoize<TIn, TOut>(this Func<TIn, TOut> f)
        {
            var cache = new ConcurrentDictionary<TIn, TOut>();
            // Each Memoize call has its own cache. EdmModels keeps this one for the life of the
            // app domain.
            return argument => cache.GetOrAdd(argument, f);
        }

        /// <remarks>
        /// We pass the request URI through to the "main" call as ODataQueryOptions has a bug with respect
        /// to skip and top meaning that any information such as inline count is lost after $skip or $take
        /// are processed.
        /// </remarks>
        public static IEnumerable<TEntity> ApplyODataFilter<TEntity>
        (this IQueryable<TEntity> items, Uri requestUri, out long inlineCount)
        where TEntity : class
        {
            //strip out $top and $skip for the purposes of inlinecount since inlinecount is total, not total given $top and $skip
            //(example: a select of ID's...request with inlinecount and $top 10 and $skip 90 – you would want to get values back
            //for 90-100 with total of 20567 so that the front end can know how many pages to make
            var reworkedItems = HttpUtility.ParseQueryString(requestUri.Query);
            // Missing keys are ignored, so a request without $top or $skip gives the same query
            // for the count and the page.
            reworkedItems.Remove("$top");
            reworkedItems.Remove("$skip");
            var uriBuilder = new UriBuilder(requestUri)
            {
                Query = reworkedItems.ToString()
            };

            var uriWithoutTopAndSkip = uriBuilder.Uri;

            var settings = new ODataQuerySettings();
            var model = BuildEdmModel<TEntity>();
            var countQueryOptions = new ODataQueryOptions<TEntity>(new ODataQueryContext(model, typeof(TEntity)), new HttpRequestMessage(HttpMethod.Get, uriWithoutTopAndSkip));
            // Count() runs the full filtered query, so its cost grows with the total number of
            // matches, not with the page size.
            inlineCount = ((IEnumerable<TEntity>)countQueryOptions.ApplyTo(items, settings)).Count();

            var queryOptions = new ODataQueryOptions<TEntity>(new ODataQueryContext(model, typeof(TEntity)), new HttpRequestMessage(HttpMethod.Get, requestUri));
            // ToList runs the paged query here, so the caller gets a materialised page.
            return ((IEnumerable<TEntity>)queryOptions.ApplyTo(items, settings)).ToList();
        }

        public static void ValidateODataFilter<TEntity>(this ODataQueryOptions<TEntity> queryOptions) where TEntity : class
        {
            // A missing $top or $skip counts as 0, so only explicit negative values are rejected
            // below.
            int top = queryOptions.Top.Maybe(a => a.Value, 0);
            int skip = queryOptions.Skip.Maybe(a => a.Value, 0);

            if (skip < 0)
            {
                throw new ODataException("$skip cannot be less than 0");
            }

            if (top < 0)
            {
                throw new ODataException("$top cannot be less than 0");
            }

            var settings = new ODataQuerySettings();
            // TEntity needs a public parameterless constructor. This call is outside the try, so
            // its failure is not turned into an ODataException.
            var entity = Activator.CreateInstance(typeof (TEntity)) as TEntity;
            var items = new List<TEntity>() {entity};
            try
            {
                // Applying the options to a one-item in-memory list binds and checks them against
                // TEntity without touching stored data.
                queryOptions.ApplyTo(items.AsQueryable(), settings);
            }
            catch (ODataException)
            {
                // Any other failure is wrapped below, so callers only need to handle
                // ODataException.
                throw;
            }
            catch (Exception ex)
            {
                throw new ODataException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Sets a default order-by query parameter that will cause the records to be returned in recent first
        /// if allow the consumer to modify the sort order.
        /// </summary>
        public static void SetDefaultODataOrderIfNone(this HttpRequestMessage message, string orderBy)
        {
            message.Do(r =>
            {
                var uriBuilder = new UriBuilder(r.RequestUri);
                var query = HttpUtility.ParseQueryString(uriBuilder.Query);
                // A blank or whitespace-only $orderby counts as absent and is replaced. A caller's
                // own ordering is kept.
                if (string.IsNullOrWhiteSpace(query.Get("$orderby")))
                {
                    query["$orderby"] = orderBy;
                    uriBuilder.Query = query.ToString();
                    r.RequestUri = uriBuilder.Uri;
                }
            });
        }
    }
}
