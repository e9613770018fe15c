// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>
    /// A company file kept online, as listed by the collaboration service.
    /// </summary>
    public class CloudFileDisplayInfo
    {
        public Guid Id { get; set; }

        public Guid? DataFileGuid { get; set; }

        public string CompanyName { get; set; }

        public string Version { get; set; }

        public bool IsCheckedOut { get; set; }

        public string CheckInOutUser { get; set; }

        public DateTimeOffset? CheckInOutDateTime { get; set; }

        public string ProductLevel { get; set; }

        public string DataCentreLocationCode { get; set; }

        public string SerialNumber { get; set; }

        public int? RegionCode { get; set; }
    }
}
