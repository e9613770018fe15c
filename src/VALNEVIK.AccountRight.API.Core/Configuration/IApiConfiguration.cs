using System.Collections.Generic;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Configuration
{
    /// <summary>
    /// The settings of the API host. The inherited PublicAddressServer, PublicAddressPort and DataCentreMap
    /// serve public requests (no client certificate); the internal ones below serve requests that carry one.
    /// </summary>
    public interface IApiConfiguration : IApiHostingConfiguration
    {
        /// <summary>
        /// When true, requests that do not use the https scheme are refused.
        /// </summary>
        bool HttpsOnly { get; }

        /// <summary>
        /// The server address the links in responses carry for internal requests; empty to keep the request's host.
        /// </summary>
        string InternalAddressServer { get; }

        /// <summary>
        /// Server address for each data centre location code, for internal requests.
        /// </summary>
        IDictionary<string, string> DataCentreInternalMap { get; }
    }
}
