/*
 * The hosting and installation modes the API can run under. HostedOnLocalhost is 0, and the others
 * follow in declared order.
 */
namespace VALNEVIK.AccountRight.API.Core.Hosting
{
    public enum InstallationContext
    {
        HostedOnLocalhost = 0,
        Network,
        DevelopmentLocalHostMode,
        DevelopmentNetworkMode,
        LocalStandaloneConsole,
        LocalDebugConsole,
        SDK13,
        SDK14
    }
}
