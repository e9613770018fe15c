using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Adapter.Common
{
    /// <summary>
    /// Base of the link DTOs that refer to another entity by its UID; the API fills in <see cref="Uri"/>
    /// with the address of the referred entity (see EntityUriHelper.UpdateBaseLinkUri).
    /// </summary>
    [Serializable]
    [DataContract]
    public class BaseLink
    {
        /// <summary>
        /// The unique identifier of the referred entity.
        /// </summary>
        [DataMember(Name = "UID")]
        public Guid UID { get; set; }

        /// <summary>
        /// The address of the referred entity.
        /// </summary>
        [DataMember(Name = "URI")]
        public Uri Uri { get; set; }
    }
}
