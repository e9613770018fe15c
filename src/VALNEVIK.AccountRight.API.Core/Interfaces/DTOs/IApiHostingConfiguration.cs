using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    /// <summary>
    /// How the API is reached: the home name its routes start with and the public address used in the links it returns.
    /// </summary>
    public interface IApiHostingConfiguration
    {
        string HomeName { get; }

        string PublicAddressServer { get; }

        int PublicAddressPort { get; }

        /// <summary>
        /// Server address for each data centre location code.
        /// </summary>
        IDictionary<string, string> DataCentreMap { get; }
    }
}
