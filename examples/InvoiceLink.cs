using System;
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Adapter.Common;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Examples
{
    /// <summary>
    /// A reference to an <see cref="Invoice"/>; the API fills in its URI.
    /// </summary>
    [Serializable]
    [DataContract]
    [UriResourceRoute(RouteName = "InvoiceRoute")]
    public class InvoiceLink : BaseLink
    {
        [DataMember]
        public string Number { get; set; }
    }
}
