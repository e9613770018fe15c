// Stand-in for ASP.NET Web API OData v5 (Microsoft.AspNet.WebApi.OData, with Microsoft.Data.OData and Microsoft.Data.Edm), which can't be had here: the package registry here does not serve them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace System.Web.Http.OData
{
    /// <summary>
    /// One page of a collection: its items, the link to the next page and the total count.
    /// </summary>
    [DataContract]
    public class PageResult<T>
    {
        public PageResult(IEnumerable<T> items, Uri nextPageLink, long? count)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            Items = items.ToArray();
            NextPageLink = nextPageLink;
            // A negative count is kept here; Web API OData rejects it.
            Count = count;
        }

        [DataMember]
        public IEnumerable<T> Items { get; private set; }

        [DataMember]
        public Uri NextPageLink { get; private set; }

        [DataMember]
        public long? Count { get; private set; }
    }
}
