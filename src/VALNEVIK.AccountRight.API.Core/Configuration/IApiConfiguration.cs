/*
 * Extends IApiHostingConfiguration with three read-only settings, which LocalApiConfiguration
 * fills from app settings.
 */
using System.Collections.Generic;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Configuration
{
    public interface IApiConfiguration : IApiHostingConfiguration
    {
        bool HttpsOnly { get; }

        string InternalAddressServer { get; }

        IDictionary<string, string> DataCentreInternalMap { get; }
    }
}
