// Stand-in for System.IdentityModel.Services (ClaimsPrincipalPermission), which can't be had here: Mono has no System.IdentityModel.Services at run time.
using System;
using System.Configuration;
using System.Security;
using System.Security.Claims;
using System.Threading;

namespace System.IdentityModel.Services
{
    /// <summary>
    /// Checks the current principal's access to a resource with the application's
    /// <see cref="ClaimsAuthorizationManager"/>: the type named (assembly-qualified) by the appSettings key
    /// "ClaimsAuthorizationManager"; without that key the default manager, which grants every request.
    /// </summary>
    public static class ClaimsPrincipalPermission
    {
        public const string AuthorizationManagerSettingKey = "ClaimsAuthorizationManager";

        private static readonly Lazy<ClaimsAuthorizationManager> AuthorizationManager =
            new Lazy<ClaimsAuthorizationManager>(CreateAuthorizationManager, LazyThreadSafetyMode.ExecutionAndPublication);

        public static void CheckAccess(string resource, string action)
        {
            var context = new AuthorizationContext((ClaimsPrincipal)Thread.CurrentPrincipal, resource, action);
            if (!AuthorizationManager.Value.CheckAccess(context))
            {
                throw new SecurityException(string.Format(
                    "Request for ClaimsPrincipalPermission failed for: Action: '{0}', Resource: '{1}'.", action, resource));
            }
        }

        /// <remarks>
        /// The setting is read from the configuration file itself rather than through ConfigurationManager.AppSettings:
        /// in an AppDomain other than the default one (a test run's), Mono's System.Web replaces the configuration
        /// system at its first URL encoding, and AppSettings is empty from then on.
        /// </remarks>
        private static ClaimsAuthorizationManager CreateAuthorizationManager()
        {
            var setting = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[AuthorizationManagerSettingKey];
            var typeName = setting == null ? null : setting.Value;
            if (string.IsNullOrWhiteSpace(typeName))
            {
                return new ClaimsAuthorizationManager();
            }

            var type = Type.GetType(typeName.Trim(), true);
            if (!typeof(ClaimsAuthorizationManager).IsAssignableFrom(type))
            {
                throw new ConfigurationErrorsException(string.Format(
                    "The type '{0}' named by the appSetting '{1}' is not a ClaimsAuthorizationManager.", typeName, AuthorizationManagerSettingKey));
            }

            return (ClaimsAuthorizationManager)Activator.CreateInstance(type);
        }
    }
}
