/*
 * Hosting settings that request handling needs: the home name, public server and port, and the
 * data centre map.
 */
using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    public interface IApiHostingConfiguration
    {
        string HomeName { get; }

        string PublicAddressServer { get; }

        int PublicAddressPort { get; }

        IDictionary<string, string> DataCentreMap { get; }
    }
}
