using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
    /// <summary>
    /// A resource available in a company file, with its URI.
    /// </summary>
    [DataContract]
    public class CompanyFileResource
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public Uri Uri { get; set; }
    }
}
