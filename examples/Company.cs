/*
 * A data contract for the company resource: only the DataMember properties serialise, and
 * LastModified is nullable, so it can be sent as null.
 */
using System;
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// The company of a company file: the read-only Version2 resource /{cf}/Company/.
    /// </summary>
    [Serializable]
    [DataContract]
    [UriResourceRoute(RouteName = "CompanyRoute")]
    public class Company : IEntityUid, IUriEntity
    {
        [DataMember]
        public Guid UID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ProductVersion { get; set; }

        [DataMember]
        public DateTime? LastModified { get; set; }

        /// <summary>
        /// Named "URI" on the wire rather than "Uri", as BaseLink does.
        /// </summary>
        [DataMember(Name = "URI")]
        public Uri Uri { get; set; }
    }
}
