using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// The early payment discount a payment earns and the balance that remains due.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CalculateDiscountsFeesResponse
    {
        [DataMember]
        public InvoiceLink Invoice { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public decimal Discount { get; set; }

        [DataMember]
        public decimal BalanceDue { get; set; }
    }
}
