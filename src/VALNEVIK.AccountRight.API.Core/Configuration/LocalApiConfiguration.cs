/*
 * Reads every setting once, in the constructor, from appSettings: blank values fall back to
 * defaults and the rest are trimmed. The two maps come from "key=value;key=value" strings as
 * case-insensitive dictionaries, and a malformed boolean, port or map entry makes construction
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace VALNEVIK.AccountRight.API.Core.Configuration
{
    public class LocalApiConfiguration : IApiConfiguration
    {
        private const string HomeNameKey = "HomeName";
        private const string HttpsOnlyKey = "HttpsOnly";
        private const string PublicAddressServerKey = "PublicAddressServer";
        private const string PublicAddressPortKey = "PublicAddressPort";
        private const string InternalAddressServerKey = "InternalAddressServer";
        private const string DataCentreMapKey = "DataCentreMap";
        private const string DataCentreInternalMapKey = "DataCentreInternalMap";

        private const string DefaultHomeName = "AccountRight";

        public LocalApiConfiguration()
        {
            // Slashes at either end are removed: "/AccountRight/" becomes "AccountRight".
            HomeName = ReadString(HomeNameKey, DefaultHomeName).Trim('/');
            // Accepts "true" or "false" in any case; any other text throws FormatException.
            HttpsOnly = bool.Parse(ReadString(HttpsOnlyKey, "false"));
            PublicAddressServer = ReadString(PublicAddressServerKey, string.Empty);
            // Non-numeric text throws FormatException; an unset port gives 0.
            PublicAddressPort = int.Parse(ReadString(PublicAddressPortKey, "0"));
            InternalAddressServer = ReadString(InternalAddressServerKey, string.Empty);
            DataCentreMap = ReadMap(DataCentreMapKey);
            DataCentreInternalMap = ReadMap(DataCentreInternalMapKey);
        }

        public string HomeName { get; private set; }

        public bool HttpsOnly { get; private set; }

        public string PublicAddressServer { get; private set; }

        public int PublicAddressPort { get; private set; }

        public string InternalAddressServer { get; private set; }

        public IDictionary<string, string> DataCentreMap { get; private set; }

        public IDictionary<string, string> DataCentreInternalMap { get; private set; }

        private static string ReadString(string key, string defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            // Whitespace-only counts as missing, so "  " yields the default.
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value.Trim();
        }

        private static IDictionary<string, string> ReadMap(string key)
        {
            // Keys ignore case, so "AU" and "au" are one entry and the later one wins.
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var value = ReadString(key, null);
            if (value == null)
            {
                return map;
            }

            // Empty entries, as from ";;" or a trailing ";", are dropped.
            foreach (var entry in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // At most two pieces, so "au=a=b" maps "au" to "a=b"; an entry with no '=' has one
                // piece, and pieces[1] throws.
                var pieces = entry.Split(new[] { '=' }, 2);
                map[pieces[0].Trim()] = pieces[1].Trim();
            }

            return map;
        }
    }
}
