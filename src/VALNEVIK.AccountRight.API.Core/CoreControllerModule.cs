/*
 * An Autofac module with no registrations, so loading it adds no services.
 */
using Autofac;

namespace VALNEVIK.AccountRight.API.Core
{
    public class CoreControllerModule : Module
    {
    }
}
