// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.Data.OData;

namespace System.Web.Http.OData.Query
{
    /// <summary>
    /// The $filter, $orderby, $skip and $top options of a request, applied to a query in that order.
    /// Other query options are left to the caller. Each option may be given once. $filter and $orderby go to
    /// System.Linq.Dynamic.Core, OData's quoted literals ('it''s', guid'…', datetime'…') turned into its strings.
    /// </summary>
    public class ODataQueryOptions<TEntity>
    {
        private static readonly Regex QuotedLiteral = new Regex("(?:guid|datetime)?'((?:[^']|'')*)'");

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

            var result = query;
            try
            {
                if (_filter != null)
                {
                    result = result.Where(QuotedLiteral.Replace(_filter,
                        m => "\"" + m.Groups[1].Value.Replace("''", "'").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
                }

                if (_orderBy != null)
                {
                    result = result.OrderBy(_orderBy);
                }
            }
            catch (Exception ex)
            {
                throw new ODataException(ToODataMessage(ex.Message), ex);
            }

            if (Skip != null)
            {
                result = result.Skip(NotNegative(Skip.Value, "$skip"));
            }

            if (Top != null)
            {
                result = result.Take(NotNegative(Top.Value, "$top"));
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
        /// Dynamic LINQ's message for an unknown property or for operands that can't be compared, in OData's words.
        /// </summary>
        private static string ToODataMessage(string message)
        {
            message = Regex.Replace(message, "^No property or field '(.+)' exists in type '(.+)'$", "Could not find a property named '$1' on type '$2'.");
            return Regex.Replace(message, "^Operator '(.+)' incompatible with operand types '(.+)' and '(.+)'$",
                "A binary operator with incompatible types was detected. Found operand types 'Edm.$2' and 'Edm.$3' for operator kind '$1'.");
        }
    }
}
