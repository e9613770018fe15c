using System;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    /// <summary>
    /// Describes the write operation a request asks for; handed to the proxies in the version AppDomain.
    /// </summary>
    [Serializable]
    public class OperationContext
    {
        /// <summary>
        /// The HTTP method of the request (POST, PUT or DELETE).
        /// </summary>
        public string HttpMethod { get; set; }

        /// <summary>
        /// The id of the entity the request names, or null for a new entity.
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// When true, warnings raised while saving are treated as errors.
        /// </summary>
        public bool WarningsAsErrors { get; set; }
    }
}
