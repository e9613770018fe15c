using Autofac;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Cache;

namespace VALNEVIK.AccountRight.API.Core.Utilities
{
    /// <summary>
    /// Registers the utilities every installation mode needs: the process-wide cache of authenticated company file
    /// connections used by the authentication providers (a discovery module's own registration is kept).
    /// </summary>
    public class UtilitiesRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterInstance(Cache<CompanyFileConnectionContext>.GetInstance())
                .As<ICache<CompanyFileConnectionContext>>()
                .PreserveExistingDefaults();
        }
    }
}
