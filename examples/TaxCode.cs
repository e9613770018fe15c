using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Domain;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// A tax code: the Version1 resource /{cf}/TaxCode/{id}, identified by its code (e.g. "GST").
    /// </summary>
    [Serializable]
    [DataContract]
    public class TaxCode : IEntity<string>, IUriEntity
    {
        [DataMember]
        [Required]
        [StringLength(3)]
        public string Id { get; set; }

        [DataMember]
        [Required]
        public string Description { get; set; }

        [DataMember]
        [Range(0.0, 100.0)]
        public decimal Rate { get; set; }

        [DataMember(Name = "URI")]
        public Uri Uri { get; set; }
    }
}
