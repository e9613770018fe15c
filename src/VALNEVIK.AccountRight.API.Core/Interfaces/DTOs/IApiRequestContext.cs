using System;
using System.Collections.Generic;
using VALNEVIK.AccountRight.API.Core.Hosting;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    /// <summary>
    /// The context of one API request: who asks, for which company file, served by which version AppDomain,
    /// and the paging and query parameters of the request.
    /// </summary>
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
        /// The $top parameter of the request, or null when absent.
        /// </summary>
        int? TopUriParameter { get; }

        /// <summary>
        /// The $skip parameter of the request, or null when absent.
        /// </summary>
        int? SkipUriParameter { get; }

        /// <summary>
        /// The inline count of a collection request: how many entities match its filter, whatever the paging. The
        /// repository that serves the request reports it; null until then.
        /// </summary>
        string InlineCountUriParameter { get; set; }

        /// <summary>
        /// The query parameters of the request handed to the repositories (name to value).
        /// </summary>
        IDictionary<string, string> QueryParameters { get; }

        bool RestrictUnscoped { get; }

        bool UserWantsOnlyUnscoped { get; }
    }
}
