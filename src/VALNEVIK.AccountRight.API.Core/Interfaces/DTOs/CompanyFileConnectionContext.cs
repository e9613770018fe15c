/*
 * Carries the connection details and identity for one company file session. It is marked
 * Serializable, so it crosses AppDomain boundaries as a copy, and later changes on one side are
 * not seen on the other.
 */
using System;
using System.Security.Claims;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    [Serializable]
    public class CompanyFileConnectionContext
    {
        public Guid CompanyFileId { get; set; }

        public bool IsCloudMode { get; set; }

        public string ConnectionString { get; set; }

        public string DatabaseName { get; set; }

        public string ProductVersion { get; set; }

        public string DataCentreLocationCode { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public Guid? MyDotUserId { get; set; }

        public string MyDotUserName { get; set; }

        public ClaimsPrincipal ClaimsPrincipal { get; set; }

        public Guid? HuxleyLoginSessionId { get; set; }

        /// <summary>
        /// Maps an unset id, Guid.Empty, to null and returns any other id unchanged.
        /// </summary>
        public Guid? GetPublishedCompanyFileId()
        {
            return CompanyFileId == Guid.Empty ? (Guid?)null : CompanyFileId;
        }

        /// <summary>
        /// Used for logging; it leaves out Password, ConnectionString, DataCentreLocationCode,
        /// ClaimsPrincipal and HuxleyLoginSessionId.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "CompanyFileId={0}, ProductVersion={1}, DatabaseName={2}, IsCloudMode={3}, Username={4}, MyDotUserId={5}, MyDotUserName={6}",
                CompanyFileId, ProductVersion, DatabaseName, IsCloudMode, Username, MyDotUserId, MyDotUserName);
        }
    }
}
