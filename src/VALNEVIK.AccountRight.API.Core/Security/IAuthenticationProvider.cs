/*
 * Two bool checks on an HTTP request: Validate and Authenticate.
 */
using System.Net.Http;

namespace VALNEVIK.AccountRight.API.Core.Security
{
    public interface IAuthenticationProvider
    {
        bool Validate(HttpRequestMessage request);

        bool Authenticate(HttpRequestMessage request);
    }
}
