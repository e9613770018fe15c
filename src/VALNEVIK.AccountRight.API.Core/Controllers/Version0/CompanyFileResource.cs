/*
 * A named link to one resource of a company file, serialised with Name before Uri.
 */
using System;
using System.Runtime.Serialization;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
    [DataContract]
    public class CompanyFileResource
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public Uri Uri { get; set; }
    }
}
