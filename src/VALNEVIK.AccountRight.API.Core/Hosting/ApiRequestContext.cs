/*
 * Holds per-request state that is shared by reference across the AppDomain boundary: caller
 * identity, hosting settings, company file details and the domain token. It also reads paging
 * values from the original request URI.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Hosting
{
    public class ApiRequestContext : MarshalByRefObject, IApiRequestContext
    {
        /// <summary>
        /// Same text as RequestConstants.UriParameterTop; keep the two in step.
        /// </summary>
        private const string TopParameterName = "$top";
        private const string SkipParameterName = "$skip";

        public ApiRequestContext(InstallationContext installationContext)
        {
            InstallationContext = installationContext;
        }

        public InstallationContext InstallationContext { get; private set; }

        public Guid CorrelationId { get; set; }

        public string DeveloperKey { get; set; }

        public Uri OriginalRequestUri { get; set; }

        public string HomeName { get; set; }

        public string PublicAddressServer { get; set; }

        public int PublicAddressPort { get; set; }

        public IDictionary<string, string> DataCentreMap { get; set; }

        public Guid CompanyFileId { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public Guid? MyDotUserId { get; set; }

        public HuxleyDomainToken HuxleyDomainToken { get; set; }

        public CompanyFileConnectionContext ConnectionContext { get; set; }

        /// <summary>
        /// Parsed from the query on every read, not cached. For example, "?$top=20" gives 20, while
        /// a missing or non-numeric value gives null.
        /// </summary>
        public int? TopUriParameter
        {
            get { return GetIntParameter(TopParameterName); }
        }

        public int? SkipUriParameter
        {
            get { return GetIntParameter(SkipParameterName); }
        }

        public string InlineCountUriParameter { get; set; }

        /// <summary>
        /// Rebuilt on each access from OriginalRequestUri, so it reflects the current URI. Query
        /// entries without a name come back with a null key and are skipped. A repeated key yields
        /// its values joined with commas, such as "1,2" for "?$skip=1&amp;$skip=2", which
        /// GetIntParameter then cannot parse and returns as null.
        /// </summary>
        public IDictionary<string, string> QueryParameters
        {
            get
            {
                var parameters = new Dictionary<string, string>();
                var query = OriginalRequestUri.ParseQueryString();
                foreach (var key in query.AllKeys)
                {
                    if (key != null)
                    {
                        parameters[key] = query[key];
                    }
                }

                return parameters;
            }
        }

        public bool RestrictUnscoped { get; set; }

        public bool UserWantsOnlyUnscoped { get; set; }

        /// <summary>
        /// Returning null stops the remoting lease from expiring, so the context stays reachable
        /// for as long as its domain lives.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        private int? GetIntParameter(string name)
        {
            string value;
            int result;
            // Requires both that the parameter is present and that it parses as an int; either
            // failure yields null.
            if (QueryParameters.TryGetValue(name, out value) && int.TryParse(value, out result))
            {
                return result;
            }

            return null;
        }
    }
}
