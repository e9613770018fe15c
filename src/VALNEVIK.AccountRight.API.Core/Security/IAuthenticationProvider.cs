using System.Net.Http;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    /// <summary>
    /// Checks the credentials of a request against the company file it addresses.
    /// </summary>
    public interface IAuthenticationProvider
    {
        /// <summary>
        /// Returns false when the request carries no usable credentials.
        /// </summary>
        bool Validate(HttpRequestMessage request);

        /// <summary>
        /// Authenticates the request and sets its request context; false when refused.
        /// </summary>
        bool Authenticate(HttpRequestMessage request);
    }
}
