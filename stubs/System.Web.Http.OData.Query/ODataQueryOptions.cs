// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using Microsoft.Data.OData;

namespace System.Web.Http.OData.Query
{
    /// <summary>
    /// The $filter, $orderby, $skip and $top options of a request, applied to a query in that order.
    /// Other query options are left to the caller. Each option may be given once.
    /// </summary>
    public class ODataQueryOptions<TEntity>
    {
        private readonly string _filter;
        private readonly string _orderBy;

        public ODataQueryOptions(ODataQueryContext context, HttpRequestMessage request)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            Context = context;
            Request = request;

            var options = new Dictionary<string, string>();
            foreach (var pair in request.GetQueryNameValuePairs())
            {
                if (!pair.Key.StartsWith("$", StringComparison.Ordinal))
                {
                    continue;
                }

                if (options.ContainsKey(pair.Key))
                {
                    throw new ODataException(string.Format(
                        "Query option '{0}' was specified more than once, but it must be specified at most once.", pair.Key));
                }

                options.Add(pair.Key, pair.Value);
            }

            _filter = GetOption(options, "$filter");
            _orderBy = GetOption(options, "$orderby");
            var top = GetOption(options, "$top");
            var skip = GetOption(options, "$skip");
            Top = top == null ? null : new TopQueryOption(top);
            Skip = skip == null ? null : new SkipQueryOption(skip);
        }

        public ODataQueryContext Context { get; private set; }

        public HttpRequestMessage Request { get; private set; }

        /// <summary>
        /// The $top option; null when the request has none.
        /// </summary>
        public TopQueryOption Top { get; private set; }

        /// <summary>
        /// The $skip option; null when the request has none.
        /// </summary>
        public SkipQueryOption Skip { get; private set; }

        public IQueryable ApplyTo(IQueryable query, ODataQuerySettings querySettings)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            if (querySettings == null)
            {
                throw new ArgumentNullException("querySettings");
            }

            var elementType = query.ElementType;
            var result = query;

            if (_filter != null)
            {
                var predicate = FilterBinder.Bind(_filter, elementType);
                result = CallQueryable(result, "Where", new[] { elementType }, Expression.Quote(predicate));
            }

            if (_orderBy != null)
            {
                result = ApplyOrderBy(result, _orderBy);
            }

            if (Skip != null)
            {
                result = CallQueryable(result, "Skip", new[] { elementType }, Expression.Constant(NotNegative(Skip.Value, "$skip")));
            }

            if (Top != null)
            {
                result = CallQueryable(result, "Take", new[] { elementType }, Expression.Constant(NotNegative(Top.Value, "$top")));
            }

            return result;
        }

        private static string GetOption(Dictionary<string, string> options, string name)
        {
            string value;
            return options.TryGetValue(name, out value) && !string.IsNullOrWhiteSpace(value) ? value.Trim() : null;
        }

        private static int NotNegative(int value, string option)
        {
            if (value < 0)
            {
                throw new ODataException(string.Format("{0} cannot be less than 0", option));
            }

            return value;
        }

        /// <summary>
        /// Sorts by each "path [asc|desc]" of the comma separated list, the first one first.
        /// </summary>
        private static IQueryable ApplyOrderBy(IQueryable query, string orderBy)
        {
            var elementType = query.ElementType;
            var first = true;
            foreach (var clause in orderBy.Split(','))
            {
                var parts = clause.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts.Length > 2 || (parts.Length == 2 && parts[1] != "asc" && parts[1] != "desc"))
                {
                    throw new ODataException(string.Format("Invalid $orderby clause '{0}': a property path, optionally followed by asc or desc, is expected.", clause.Trim()));
                }

                var descending = parts.Length == 2 && parts[1] == "desc";
                var parameter = Expression.Parameter(elementType, "it");
                var key = FilterBinder.BindPropertyPath(parameter, parts[0]);
                var keyType = Nullable.GetUnderlyingType(key.Type) ?? key.Type;
                if (!typeof(IComparable).IsAssignableFrom(keyType))
                {
                    throw new ODataException(string.Format("The property '{0}' can't be used in $orderby: it is not a single value.", parts[0]));
                }

                var method = first
                    ? (descending ? "OrderByDescending" : "OrderBy")
                    : (descending ? "ThenByDescending" : "ThenBy");
                query = CallQueryable(query, method, new[] { elementType, key.Type }, Expression.Quote(Expression.Lambda(key, parameter)));
                first = false;
            }

            return query;
        }

        private static IQueryable CallQueryable(IQueryable query, string method, Type[] typeArguments, Expression argument)
        {
            var call = Expression.Call(typeof(Queryable), method, typeArguments, query.Expression, argument);
            return query.Provider.CreateQuery(call);
        }
    }
}
