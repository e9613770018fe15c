/*
 * Describes per-request state. It redeclares the four hosting members with new to add setters, so
 * that a single property in the implementation can serve both the read-only and the settable
 * members.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.AccountRight.API.Core.Hosting;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    public interface IApiRequestContext : IApiHostingConfiguration
    {
        Guid CorrelationId { get; set; }

        string DeveloperKey { get; set; }

        Uri OriginalRequestUri { get; set; }

        new string HomeName { get; set; }

        new string PublicAddressServer { get; set; }

        new int PublicAddressPort { get; set; }

        new IDictionary<string, string> DataCentreMap { get; set; }

        InstallationContext InstallationContext { get; }

        Guid CompanyFileId { get; set; }

        string Username { get; set; }

        string Password { get; set; }

        Guid? MyDotUserId { get; set; }

        HuxleyDomainToken HuxleyDomainToken { get; set; }

        CompanyFileConnectionContext ConnectionContext { get; set; }

        /// <summary>
        /// Read-only; the implementation derives these from the request's query string.
        /// </summary>
        int? TopUriParameter { get; }

        int? SkipUriParameter { get; }

        string InlineCountUriParameter { get; set; }

        IDictionary<string, string> QueryParameters { get; }

        /// <summary>
        /// Only getters are on the interface; callers through it cannot change these flags.
        /// </summary>
        bool RestrictUnscoped { get; }

        bool UserWantsOnlyUnscoped { get; }
    }
}
