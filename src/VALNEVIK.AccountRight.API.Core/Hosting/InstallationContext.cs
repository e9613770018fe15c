namespace VALNEVIK.AccountRight.API.Core.Hosting
{
    /// <summary>
    /// Where and how the API is installed; chooses the discovery module and travels with each request.
    /// </summary>
    public enum InstallationContext
    {
        /// <summary>Hosted on the local machine beside an AccountRight desktop install and its local library.</summary>
        HostedOnLocalhost = 0,

        /// <summary>Hosted beside an AccountRight Server; company files come from its library service.</summary>
        Network,

        /// <summary>As <see cref="HostedOnLocalhost"/>, with the adapters taken from the program's own folder.</summary>
        DevelopmentLocalHostMode,

        /// <summary>As <see cref="Network"/>, with the adapters taken from the program's own folder.</summary>
        DevelopmentNetworkMode,

        /// <summary>Request context of a local install run as a console program.</summary>
        LocalStandaloneConsole,

        /// <summary>Request context of a local development run.</summary>
        LocalDebugConsole,

        /// <summary>Request context of an SDK 2013 host (Version 1 company files are not supported).</summary>
        SDK13,

        /// <summary>Request context of an SDK 2014 host (Version 1 company files are not supported).</summary>
        SDK14
    }
}
