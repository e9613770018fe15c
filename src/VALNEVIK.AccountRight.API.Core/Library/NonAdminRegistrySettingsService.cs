using System;
using Microsoft.Win32;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Registry;

namespace VALNEVIK.AccountRight.API.Core.Library
{
    public class NonAdminRegistrySettingsService : IRegistrySettingsService
    {
        /// <summary>
        /// Keys are opened with OpenSubKey(name), which asks for read access only; a missing key at
        /// any level leaves serverKey null.
        /// </summary>
        public string GetHuxleyServerRegValue(string name, string defaultData, string version = null)
        {
            // get the location of the key - there may be read permissions issues, so need to get location where this app or IIS worker has access
            // we do not need the exact effect as relies upon the version provided
            var serverKey = Registry.LocalMachine.OpenSubKey("SOFTWARE")
                .Maybe(k => k.OpenSubKey("VALNEVIK")
                .Maybe(k2 => k2.OpenSubKey("HuxleyServer")));

            // the version may be not supplied, in which case just return the key within this key (as actual registry version)
            if (serverKey != null && !string.IsNullOrWhiteSpace(version))
            {
                // If the version subkey is absent, OpenSubKey returns null, so the parent key's
                // values are not read in its place.
                serverKey = serverKey.OpenSubKey(version);
            }

            // return
            return (string)serverKey.Maybe(k => (k.GetValue(name, defaultData)), defaultData);
                
        }


        #region Registry Functions 

        public void SetHuxleyServerRegValue(string value, string data, string version = null)
        {
            throw new NotImplementedException();
        }

        public void DeleteHuxleyServerRegValue(string value, string version = null)
        {
            throw new NotImplementedException();
        }

        public void DeleteHuxleyServerRegKey(string key, string version = null)
        {
            throw new NotImplementedException();
        }
        #endregion 
    }
}
