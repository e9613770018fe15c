/*
 * Only the first four properties are DataMembers and serialise; Resource, CountryBlocked, the two
 * Show flags and SupportedLevel stay server-side. ShowInCompanyFileResourceList starts true and
 * ShowInUserAccessOnly false.
 */
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
    [DataContract]
    public class VersionMap
    {
        [DataMember(Order = 1)]
        public string ResourcePath { get; set; }

        [DataMember(Order = 2)]
        public string Version { get; set; }

        [DataMember(Order = 3)]
        public string FromProductVersion { get; set; }

        [DataMember(Order = 4)]
        public string ToProductVersion { get; set; }

        public string Resource { get; set; }

        public CountryCode? CountryBlocked { get; set; }

        public bool ShowInCompanyFileResourceList { get; set; } = true;

        public bool ShowInUserAccessOnly { get; set; }

        public ProductLevelType SupportedLevel { get; set; }
    }
}
