using Autofac;

namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// Registration module of the core controllers.
    /// The controllers themselves are registered by IocContainer (RegisterApiControllers) and everything they
    /// take in their constructors is registered by IocContainer or by the installation's discovery module,
    /// so this module adds no registrations of its own.
    /// </summary>
    public class CoreControllerModule : Module
    {
    }
}
