/*
 * A link to another resource by UID and URI, serialised under exactly those two names.
 */
using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Adapter.Common
{
    [Serializable]
    [DataContract]
    public class BaseLink
    {
        [DataMember(Name = "UID")]
        public Guid UID { get; set; }

        [DataMember(Name = "URI")]
        public Uri Uri { get; set; }
    }
}
