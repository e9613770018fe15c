/*
 * Creates request contexts that carry the installation mode fixed when the factory was built.
 */
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Hosting
{
    public class ApiRequestContextFactory : IApiRequestContextFactory
    {
        private readonly InstallationContext _installationContext;

        public ApiRequestContextFactory(InstallationContext installationContext)
        {
            _installationContext = installationContext;
        }

        /// <summary>
        /// Returns a new, separate context on every call; nothing is shared between requests.
        /// </summary>
        public IApiRequestContext CreateRequestContext()
        {
            return new ApiRequestContext(_installationContext);
        }
    }
}
