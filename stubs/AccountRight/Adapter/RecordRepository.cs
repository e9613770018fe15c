// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Http.OData.Query;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALNEVIK.AccountRight.API.Core;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// The records of one resource: the list under the resource's name in the "Records" of the company file.
    /// Lists are filtered and sorted by the request's $filter and $orderby, and the number of records matching the
    /// filter is reported to the request context as its inline count.
    /// </summary>
    public abstract class RecordRepository<TEntity> : IReadableRepository<IApiCompanyFile, TEntity, string>, IApiRequestContextSupport
        where TEntity : class
    {
        private static readonly string[] QueryOptions = { "$filter", "$orderby" };

        private static readonly JsonSerializer Serializer = new JsonSerializer { NullValueHandling = NullValueHandling.Ignore };

        private readonly string _resourceName;

        protected RecordRepository(string resourceName)
        {
            _resourceName = resourceName;
        }

        protected IApiRequestContext RequestContext { get; private set; }

        /// <summary>
        /// The adapter writes no request log.
        /// </summary>
        public IApiRequestLogWriter RequestLogWriter
        {
            get { return null; }
        }

        public void SetApiRequestContext(IApiRequestContext requestContext)
        {
            RequestContext = requestContext;
        }

        public abstract TEntity Get(IApiCompanyFile companyFile, string id);

        /// <summary>
        /// All the records: the caller applies the OData options itself (the Version1 proxy does).
        /// </summary>
        public IEnumerable<TEntity> GetRange(IApiCompanyFile companyFile, ODataQueryOptions<TEntity> options)
        {
            return Read(companyFile);
        }

        public IEnumerable<TEntity> GetRange(IApiCompanyFile companyFile, int top, int? skip, IDictionary<string, string> queryParameters)
        {
            return Query(companyFile, queryParameters).Skip(skip ?? 0).Take(top).ToList();
        }

        public IEnumerable<TEntity> GetRange(IApiCompanyFile companyFile, IDictionary<string, string> queryParameters, bool restrictUnscoped, bool userWantsOnlyUnscoped)
        {
            return Query(companyFile, queryParameters);
        }

        protected List<TEntity> Read(IApiCompanyFile companyFile)
        {
            var records = ((ApiCompanyFile)companyFile).Records;
            JArray list;
            return records != null && records.TryGetValue(_resourceName, out list)
                ? list.ToObject<List<TEntity>>()
                : new List<TEntity>();
        }

        /// <summary>
        /// Replaces the records of the resource and saves the company file. URIs are the API's, so none is stored.
        /// </summary>
        protected void Write(IApiCompanyFile companyFile, IEnumerable<TEntity> records)
        {
            var file = (ApiCompanyFile)companyFile;
            var list = JArray.FromObject(records, Serializer);
            foreach (var record in list.OfType<JObject>())
            {
                record.Remove("URI");
            }

            file.Records = file.Records ?? new Dictionary<string, JArray>();
            file.Records[_resourceName] = list;
            file.Save();
        }

        private List<TEntity> Query(IApiCompanyFile companyFile, IDictionary<string, string> queryParameters)
        {
            var options = (queryParameters ?? new Dictionary<string, string>())
                .Where(p => QueryOptions.Contains(p.Key))
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? string.Empty));

            long count;
            var records = Read(companyFile).AsQueryable()
                .ApplyODataFilter(new Uri("http://localhost/?" + string.Join("&", options)), out count)
                .ToList();

            if (RequestContext != null)
            {
                RequestContext.InlineCountUriParameter = count.ToString(CultureInfo.InvariantCulture);
            }

            return records;
        }
    }
}
