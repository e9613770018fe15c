using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
    /// <summary>
    /// The availability of one resource: the API version that serves it, the product versions of the company
    /// files it is served for and the countries and product levels it applies to.
    /// </summary>
    [DataContract]
    public class VersionMap
    {
        /// <summary>
        /// Path of the resource below the company file, e.g. "/Banking/BankAccount/".
        /// </summary>
        [DataMember(Order = 1)]
        public string ResourcePath { get; set; }

        /// <summary>
        /// API version serving the resource, e.g. "v2".
        /// </summary>
        [DataMember(Order = 2)]
        public string Version { get; set; }

        /// <summary>
        /// First company file product version the resource is served for, e.g. "2013.0".
        /// </summary>
        [DataMember(Order = 3)]
        public string FromProductVersion { get; set; }

        /// <summary>
        /// Last company file product version the resource is served for; null when there is no upper bound.
        /// </summary>
        [DataMember(Order = 4)]
        public string ToProductVersion { get; set; }

        /// <summary>
        /// Name of the resource as listed for a company file.
        /// </summary>
        public string Resource { get; set; }

        /// <summary>
        /// Country whose company files do not get the resource; null when no country is excluded.
        /// </summary>
        public CountryCode? CountryBlocked { get; set; }

        /// <summary>
        /// Whether the resource appears in the list of resources of a company file.
        /// </summary>
        public bool ShowInCompanyFileResourceList { get; set; } = true;

        /// <summary>
        /// Whether the resource is only listed where user access is managed (left out of the build information).
        /// </summary>
        public bool ShowInUserAccessOnly { get; set; }

        /// <summary>
        /// Product level the company file needs for the resource.
        /// </summary>
        public ProductLevelType SupportedLevel { get; set; }
    }
}
