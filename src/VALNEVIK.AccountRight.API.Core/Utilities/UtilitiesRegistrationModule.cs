/*
 * An Autofac module that registers nothing, since it overrides no Module member.
 */
using Autofac;

namespace VALNEVIK.AccountRight.API.Core.Utilities
{
    public class UtilitiesRegistrationModule : Module
    {
    }
}
