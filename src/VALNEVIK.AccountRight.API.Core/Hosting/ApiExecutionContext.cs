/*
 * Carries the installation context and authentication mode that ApiSelfHost passes into Configure.
 */
namespace VALNEVIK.AccountRight.API.Core.Hosting
{
    public class ApiExecutionContext
    {
        public InstallationContext InstallationContext { get; set; }
        public AuthenticationMode AuthenticationMode { get; set; }
    }

}
