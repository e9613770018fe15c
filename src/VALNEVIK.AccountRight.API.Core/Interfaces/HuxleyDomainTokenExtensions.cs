using System;
using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Maps each <see cref="HuxleyDomainToken"/> to its AccountRight product version, its installers and the
    /// adapter assemblies that may be loaded for it.
    /// </summary>
    public static class HuxleyDomainTokenExtensions
    {
        /// <summary>
        /// Every token maps to this same single adapter file name.
        /// </summary>
        private const string AdapterModuleName = "VALNEVIK.AccountRight.API.Adapter.dll";

        /// <summary>
        /// Each "major.minor" version must appear only once, because GetTokenByProductVersion
        /// returns the first match in enumeration order. A token without an entry here makes
        /// Tokens[token] throw KeyNotFoundException. The GUID strings are parsed while the type
        /// initializes, so one malformed GUID makes the whole class unusable.
        /// </summary>
        private static readonly IDictionary<HuxleyDomainToken, TokenDetails> Tokens =
            new Dictionary<HuxleyDomainToken, TokenDetails>
            {
                { HuxleyDomainToken.V1API, new TokenDetails("2013.0", "D2DB6FAA-5826-4C8E-A3C4-628D26874F25", "4C992FFA-5CFC-4C11-8B27-33A8F3D9E857") },
                { HuxleyDomainToken.V2019_1, new TokenDetails("2019.1", "2EA3E2AD-2C1C-4CD2-AB27-4046E7A7B3B7", "B4D51062-46D8-4B8C-BEA5-7B6332F98048") },
                { HuxleyDomainToken.V2019_2, new TokenDetails("2019.2", "D0BAA4AF-BB6A-4206-AA8C-E664CAD0F008", "C946967D-AFCA-4FB5-95F7-AECEF8F95657") },
                { HuxleyDomainToken.V2020_1, new TokenDetails("2020.1", "05B6BBD9-24A6-4AA1-B961-21AEFCA72F6C", "03790014-32B3-4BE9-B2C5-B4205E31D631") },
                { HuxleyDomainToken.V2020_2, new TokenDetails("2020.2", "9E981478-6C0B-4035-A5D8-34607155EE35", "614DBD13-ECE1-4F7D-97BA-D28503BCC00D") },
                { HuxleyDomainToken.V2021_1, new TokenDetails("2021.1", "9E4BA49F-CCC1-458E-9908-372AFE81E21A", "129F0D89-F79D-4C46-922E-DA821FC6C709") },
                { HuxleyDomainToken.V2021_2, new TokenDetails("2021.2", "EE06FE2D-68B5-4194-B979-F935F3F056BB", "805FD17E-FC49-4F52-95D2-8719B42C7212") },
                { HuxleyDomainToken.V2022_1, new TokenDetails("2022.1", "0E2B2214-7032-4DF8-BC49-A85CDECF2A53", "1ED6C186-209E-4100-8087-57A12CA4C54A") },
                { HuxleyDomainToken.V2022_2, new TokenDetails("2022.2", "2B8DD8A5-6C34-4289-B160-BC8A90BF904B", "5DDFD188-5390-49B7-9DCE-0EEB8F1A7357") },
                { HuxleyDomainToken.V2023_1, new TokenDetails("2023.1", "FA004821-35CE-4408-8DAB-57613B72240B", "D0AA8F28-6422-4449-A17E-21FB1CF26460") },
                { HuxleyDomainToken.V2023_2, new TokenDetails("2023.2", "81FB4FDA-9DE0-47B0-8FC7-0D6612DCA5A1", "9AE63FB4-8417-4653-9D84-48AD573B4847") },
                { HuxleyDomainToken.V2024_1, new TokenDetails("2024.1", "AC544398-54A4-4E34-8A36-2CB5528A75D1", "7D1436B4-A74E-43BB-B583-3920FCBAFE86") },
                { HuxleyDomainToken.V2024_2, new TokenDetails("2024.2", "9AA02E3C-88DB-48CF-91D2-E0442EDAA0B4", "EA7C6285-D870-4BC9-9959-B5DEFB958442") }
            };

        /// <summary>
        /// Finds the token serving a company file's product version ("2019.2" or "2019.2.1" both give the token of 2019.2).
        /// Returns null when no token serves that version.
        /// </summary>
        public static HuxleyDomainToken? GetTokenByProductVersion(string productVersion)
        {
            Version version;
            // A null productVersion throws on Trim. Version needs at least two parts, so "2019" or
            // "abc" returns null instead of throwing.
            if (!Version.TryParse(productVersion.Trim(), out version))
            {
                return null;
            }

            // Build and revision are dropped, and parts are compared as numbers: "2019.02.1.5"
            // gives "2019.2".
            var majorMinor = string.Format("{0}.{1}", version.Major, version.Minor);

            foreach (var token in Tokens)
            {
                if (token.Value.ProductVersion == majorMinor)
                {
                    return token.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// The product version ("major.minor") served by the token, as used in the AccountRight Client registry key.
        /// </summary>
        public static string GetVersionStringByToken(this HuxleyDomainToken token)
        {
            // Throws KeyNotFoundException for a token that has no entry in Tokens.
            return Tokens[token].ProductVersion;
        }

        /// <summary>
        /// The adapter assembly file names that may be loaded into the token's AppDomain.
        /// </summary>
        public static IEnumerable<string> GetSupportedModules(this HuxleyDomainToken token)
        {
            // The token is not consulted; every token gets the same list.
            return new[] { AdapterModuleName };
        }

        /// <summary>
        /// The product codes of the two installers (32-bit and 64-bit) of the token's AccountRight version.
        /// </summary>
        public static Tuple<Guid, Guid> InstallerProductGuids(this HuxleyDomainToken token)
        {
            // Item1 is the 32-bit installer code and Item2 the 64-bit one. The same tuple is
            // returned on every call.
            return Tokens[token].InstallerProductGuids;
        }

        private class TokenDetails
        {
            public TokenDetails(string productVersion, string installerProductGuid, string installerProductGuid64)
            {
                ProductVersion = productVersion;
                // new Guid throws FormatException on a malformed string; since this runs in the
                // static initializer, it surfaces as a TypeInitializationException.
                InstallerProductGuids = Tuple.Create(new Guid(installerProductGuid), new Guid(installerProductGuid64));
            }

            public string ProductVersion { get; private set; }

            public Tuple<Guid, Guid> InstallerProductGuids { get; private set; }
        }
    }
}
