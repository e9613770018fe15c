/*
 * Reads the InstallationContext and BaseAddress app settings, then starts the host; Ctrl-C is
 * routed to ApiSelfHost.Stop instead of ending the process.
 */
using System;
using System.Configuration;
using VALNEVIK.AccountRight.API.Core.Hosting;

namespace VALNEVIK.AccountRight.API
{
    /// <summary>
    /// Starts the self-hosted AccountRight API with the settings of App.config and stops it on Ctrl-C.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            var context = new ApiExecutionContext
            {
                InstallationContext = ReadSetting(settings["InstallationContext"], InstallationContext.HostedOnLocalhost),
            };

            Console.CancelKeyPress += (sender, e) =>
            {
                // Cancelling stops the runtime from killing the process at once, so Stop can shut
                // the host down.
                e.Cancel = true;
                ApiSelfHost.Stop();
            };

            ApiSelfHost.Start(settings["BaseAddress"], context,
                (configuration, container) => Console.WriteLine("AccountRight API listening on {0}", configuration.BaseAddress));
        }

        private static T ReadSetting<T>(string value, T defaultValue) where T : struct
        {
            T result;
            // Case-insensitive: "hostedonlocalhost" gives HostedOnLocalhost; a null or unknown
            // value gives defaultValue.
            return Enum.TryParse(value, true, out result) ? result : defaultValue;
        }
    }
}
