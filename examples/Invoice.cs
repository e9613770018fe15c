using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// A sale invoice: the Version2 resource /{cf}/Sale/Invoice/{id}, read, written and printed.
    /// </summary>
    [Serializable]
    [DataContract]
    [UriResourceRoute(RouteName = "InvoiceRoute")]
    public class Invoice : IEntityUid, IUriEntity
    {
        [DataMember]
        public Guid UID { get; set; }

        [DataMember]
        [Required]
        [StringLength(13)]
        public string Number { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        [Required]
        public string CustomerName { get; set; }

        [DataMember]
        [Range(0.0, double.MaxValue)]
        public decimal Amount { get; set; }

        /// <summary>
        /// The days after <see cref="Date"/> within which a payment earns the early payment discount.
        /// </summary>
        [DataMember]
        [Range(0, 365)]
        public int DiscountDays { get; set; }

        [DataMember]
        [Range(0.0, 100.0)]
        public decimal DiscountPercent { get; set; }

        [DataMember]
        public DateTime? LastModified { get; set; }

        [DataMember(Name = "URI")]
        public Uri Uri { get; set; }
    }
}
