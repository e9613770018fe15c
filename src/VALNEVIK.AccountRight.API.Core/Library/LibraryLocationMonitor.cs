/*
 * Watches one registry value under HKEY_LOCAL_MACHINE through a WMI RegistryValueChangeEvent query
 * and runs a caller-supplied callback each time that value changes. StartMonitor stores the
 * callback, then builds and starts the watcher. If starting fails, a warning is logged and the
 * watcher is discarded, so Dispose has nothing to stop.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using management = System.Management;

namespace VALNEVIK.AccountRight.API.Core.Library
{
    /// <summary>
    /// Monitors the registry value that Huxley uses to determine where certain files need to go.
    /// </summary>
    public class LibraryLocationMonitor : ILibraryLocationMonitor, IDisposable
    {
        /// <summary>
        /// Path relative to SOFTWARE; StartMonitor doubles its backslashes before putting it in the
        /// WQL query.
        /// </summary>
        public const string LocationRegistryPath = @"VALNEVIK\HuxleyServer";
        public const string LibraryRootName = "LibraryRoot";

        private readonly INLogWrapper _logWriter;
        private Action _action;
        private management.ManagementEventWatcher _watcher;

        public LibraryLocationMonitor(INLogWrapper logWriter)
        {
            _logWriter = logWriter;
        }

        public void StartMonitor(Action action, string path = LocationRegistryPath)
        {
            _action = action;
            // Backslashes are doubled and single quotes escaped so the path stays a valid WQL
            // string literal. For example, the default path becomes
            // SOFTWARE\\VALNEVIK\\HuxleyServer in the query.
            var keyWatchQuery = new management.WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE'" +
                                              string.Format(@"AND KeyPath = 'SOFTWARE\\{0}' AND ValueName='{1}'", path.Replace(@"\", @"\\").Replace("'", @"\'"), LibraryRootName));
            _watcher = new management.ManagementEventWatcher(keyWatchQuery);
            _watcher.EventArrived += (sender, e) =>
            {
                // The handler reads the _action field when the event fires, not when it was
                // attached, so a later StartMonitor call also changes what this handler runs.
                _action.Invoke();
            };

            try
            {
                _watcher.Start();
            }
            catch (Exception e)
            {
                _logWriter.Warn(string.Format("Could not start monitoring of the '{0}' location: {1}", LibraryRootName, e.Message));
                // Leaving _watcher null after a failed start is what lets Dispose skip Stop on a
                // watcher that never ran.
                _watcher.Dispose();
                _watcher = null;
            }
        }

        public void Dispose()
        {
            if (_watcher != null)
            {
                _watcher.Stop();
                _watcher.Dispose();
                _watcher = null;
            }
        }
    }
}
