using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// Asks what a customer payment of an invoice made on <see cref="PaymentDate"/> would settle.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CalculateDiscountsFeesRequest
    {
        [DataMember]
        [Required]
        public InvoiceLink Invoice { get; set; }

        [DataMember]
        public DateTime PaymentDate { get; set; }
    }
}
